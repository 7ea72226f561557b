using UnityEngine;
using System.Collections.Generic;

namespace JalreTor
{
    /// <summary>
    /// The playable characters, in the order of their ids. Callers get null for an id outside the list.
    /// </summary>
    [CreateAssetMenu(fileName = "Characters Database", menuName = "Brightfield/Characters Database")]
    public class CharactersDatabase : ScriptableObject
    {
        [SerializeField] private List<CharacterData> characters;

        public int CharactersCount
        {
            get
            {
                if (characters == null)
                    return 0;

                return characters.Count;
            }
        }

        public CharacterData GetCharacterData(int characterId)
        {
            if (characters == null || characterId < 0 || characterId >= characters.Count)
            {
                Debug.LogWarning($"[CharactersDatabase] 不正な characterId={characterId} です。");
                return null;
            }

            return characters[characterId];
        }
    }
}
