using JalreTor.Extensions;
using JalreTor.Save;
using UnityEngine;
using UnityEngine.Events;

namespace JalreTor
{
    /// <summary>
    /// The player on the stage. Player and CenterPosition reach it from anywhere; hits go into its
    /// healthbar, and onPlayerDied fires once when the health reaches zero.
    /// </summary>
    public class PlayerBehavior : MonoBehaviour
    {
        public static PlayerBehavior Player { get; private set; }

        /// <summary>
        /// The middle of the character's body, where enemies aim. Zero when there is no player.
        /// </summary>
        public static Vector2 CenterPosition => Player != null ? Player.transform.position.XY() + Player.centerOffset : Vector2.zero;

        [SerializeField] HealthbarBehavior healthbar;
        [SerializeField] float maxHealth = 100f;
        [SerializeField] Vector2 centerOffset;
        [SerializeField] bool invincible;

        public event UnityAction onPlayerDied;

        private void Awake()
        {
            Player = this;
            healthbar.Init(maxHealth);
        }

        private void OnDestroy()
        {
            if (Player == this) Player = null;
        }

        /// <summary>
        /// Nothing happens while invincible or already dead.
        /// </summary>
        public void TakeDamage(float damage)
        {
            if (invincible || healthbar.IsZero) return;

            healthbar.Subtract(damage);
            CharacterBehavior.OnPlayerTakeDamage.Invoke();

            if (healthbar.IsZero)
            {
                Debug.Log("PlayerBehavior: player died");
                onPlayerDied?.Invoke();
            }
        }

        /// <summary>
        /// The selected character's id in the characters save, or -1 when the saves are not loaded.
        /// </summary>
        public static int GetSelectedCharacterNumber()
        {
            var charactersSave = GameController.SaveManager?.GetSave<CharactersSave>("Characters");
            if (charactersSave == null)
            {
                Debug.LogWarning("PlayerBehavior: CharactersSave not found");
                return -1;
            }

            return charactersSave.SelectedCharacterId;
        }
    }
}
