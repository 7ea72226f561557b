using UnityEngine;

namespace JalreTor
{
    /// <summary>
    /// The player of the stage. Outside a stage it reads the selected character from the save.
    /// </summary>
    public class PlayerBehavior : MonoBehaviour
    {
        public static int GetSelectedCharacterNumber()
        {
            return GameController.SaveManager.GetSave<CharactersSave>("Characters").SelectedCharacterId;
        }
    }
}
