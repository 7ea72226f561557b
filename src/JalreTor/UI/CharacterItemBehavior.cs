/*
 * Binds one character id and its data to a button. Init fills the icon, name and locked mark and
 * hooks the click to PerformSelection, and Clear removes that hook and the navigation listeners so
 * the item can be reused. Ownership is read from the characters save that LobbyWindowBehavior
 * shares, at the moment it is needed, so the locked mark shows only the state at Init. Focus by
 * navigation also reports the item itself to its owner, while pointer hover raises only the static
 * focus event.
 */
using JalreTor.Abilities;
using JalreTor.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JalreTor.UI
{
    /// <summary>
    /// One character of the character list. A click (or a confirm from the window) makes a bought
    /// character the selection and writes the save at once; selecting or hovering the item only
    /// focuses it.
    /// </summary>
    public class CharacterItemBehavior : MonoBehaviour, ISelectHandler, IPointerEnterHandler
    {
        [SerializeField] Button button;
        [SerializeField] Image icon;
        [SerializeField] TMP_Text nameText;
        [SerializeField] GameObject lockedObject; // 未購入表示

        // 確定されたキャラクター
        public static event UnityAction<CharacterData> OnCharacterSelected;
        // フォーカスされたキャラクターと購入済みかどうか
        public static event UnityAction<CharacterData, bool> OnCharacterFocused;

        public event UnityAction<CharacterItemBehavior> onNavigationSelected;

        /// <summary>
        /// Stays -1 until Init. IsBought checks this id against the owned list, which a new save
        /// starts with only id 0 in.
        /// </summary>
        int characterId = -1;
        CharacterData data;

        public Selectable Selectable => button;
        public RectTransform Rect => transform as RectTransform;

        public void Init(int characterId, CharacterData data, AbilitiesDatabase abilitiesDatabase)
        {
            this.characterId = characterId;
            this.data = data;

            if (icon != null) icon.sprite = data.Icon;
            if (nameText != null) nameText.text = data.Name;
            if (lockedObject != null) lockedObject.SetActive(!IsBought());

            // Each Init call adds one more listener, so pair each Init with a Clear before the
            // next Init.
            button.onClick.AddListener(PerformSelection);
        }

        public void Select()
        {
            button.Select();
        }

        public void PerformSelection()
        {
            if (!IsBought())
            {
                GameController.AudioManager.PlaySound(AudioManager.CANCEL_HASH);
                Debug.Log($"CharacterItemBehavior: キャラクターID {characterId} は未購入のため選択できません");
                return;
            }

            GameController.AudioManager.PlaySound(AudioManager.BUTTON_CLICK_HASH);
            LobbyWindowBehavior.GetCharactersSave().SetSelectedCharacterId(characterId);
            // Writes the file synchronously, so the new selection is on disk before the
            // OnCharacterSelected listeners run.
            GameController.SaveManager.Save(false);

            OnCharacterSelected?.Invoke(data);
        }

        public void Clear()
        {
            button.onClick.RemoveListener(PerformSelection);
            onNavigationSelected = null;
        }

        public void OnSelect(BaseEventData eventData)
        {
            onNavigationSelected?.Invoke(this);
            OnCharacterFocused?.Invoke(data, IsBought());
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            OnCharacterFocused?.Invoke(data, IsBought());
        }

        bool IsBought()
        {
            var charactersSave = LobbyWindowBehavior.GetCharactersSave();
            // A null save, as when GameController has no SaveManager yet, counts as not bought.
            return charactersSave != null && charactersSave.HasCharacterBeenBought(characterId);
        }
    }
}
