using JalreTor.Easing;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JalreTor.Abilities.UI
{
    /// <summary>
    /// One card of the abilities window: the ability's icon, title and the level it would reach.
    /// Clicking chooses it; pointing at it or selecting it shows its preview.
    /// </summary>
    public class AbilityCardBehavior : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler
    {
        [SerializeField] Button button;
        [SerializeField] CanvasGroup canvasGroup;
        [SerializeField] Image iconImage;
        [SerializeField] TMP_Text titleText;
        [SerializeField] TMP_Text levelText;

        private UnityAction<AbilityData> onSelected;
        private UnityAction<AbilityData> onHovered;
        private UnityAction onUnhovered;

        private IEasingCoroutine showCoroutine;

        public AbilityData Data { get; private set; }
        public Selectable Selectable => button;

        /// <summary>
        /// A card taken again from the pool drops the listeners of its last use.
        /// </summary>
        public void Init(UnityAction<AbilityData> onSelected, UnityAction<AbilityData> onHovered, UnityAction onUnhovered)
        {
            this.onSelected = onSelected;
            this.onHovered = onHovered;
            this.onUnhovered = onUnhovered;

            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => this.onSelected?.Invoke(Data));
        }

        /// <summary>
        /// The level is the ability's current one, from 0; -1 shows it as new.
        /// </summary>
        public void SetData(AbilityData data, int level)
        {
            Data = data;

            if (iconImage != null) iconImage.sprite = data.Icon;
            if (titleText != null) titleText.text = data.Title;
            if (levelText != null) levelText.text = level < 0 ? "New!" : $"Lv {Mathf.Min(level + 2, data.LevelsCount)}";
        }

        /// <summary>
        /// Fades the card in after the delay, on unscaled time, as the game is paused meanwhile.
        /// </summary>
        public void Show(float delay)
        {
            showCoroutine.StopIfExists();
            canvasGroup.alpha = 0;
            showCoroutine = canvasGroup.DoAlpha(1f, 0.2f, delay).SetUnscaledTime(true);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            onHovered?.Invoke(Data);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            onUnhovered?.Invoke();
        }

        public void OnSelect(BaseEventData eventData)
        {
            onHovered?.Invoke(Data);
        }
    }
}
