using UnityEngine;
using UnityEngine.Events;

namespace JalreTor
{
    /// <summary>
    /// The player's character on the stage. OnPlayerTakeDamage fires on every hit the player takes,
    /// so the portraits and effects can follow it without a reference to the player.
    /// </summary>
    public class CharacterBehavior : MonoBehaviour
    {
        public static UnityEvent OnPlayerTakeDamage = new UnityEvent();
    }
}
