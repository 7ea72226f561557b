using System.Collections.Generic;
using JalreTor.Save;
using UnityEngine;
using UnityEngine.Events;

namespace JalreTor
{
    public class CharactersSave : ISave
    {
        [SerializeField] private int selectedCharacterId;
        /// <summary>
        /// The first character is owned from the start, so a new save can always play.
        /// </summary>
        [SerializeField] private List<int> boughtCharacterIds = new List<int> { 0 };

        public event UnityAction onSelectedCharacterChanged;

        public int SelectedCharacterId => selectedCharacterId;

        public void SetSelectedCharacterId(int characterId)
        {
            selectedCharacterId = characterId;
            onSelectedCharacterChanged?.Invoke();
        }

        public bool HasCharacterBeenBought(int characterId)
        {
            return boughtCharacterIds.Contains(characterId);
        }

        /// <summary>
        /// Nothing to prepare, because the selection and the owned list are serialized fields.
        /// </summary>
        public void Flush() { }
    }
}
