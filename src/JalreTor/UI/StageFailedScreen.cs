using UnityEngine;

namespace JalreTor.UI
{
    /// <summary>
    /// The screen shown when the player has died in a stage: hidden (inactive, or its
    /// CanvasGroup faded out) until Show. Whoever calls Show pauses the game first (Time.timeScale = 0).
    /// </summary>
    public class StageFailedScreen : MonoBehaviour
    {
        [SerializeField] CanvasGroup canvasGroup;

        public void Show()
        {
            gameObject.SetActive(true);

            if (canvasGroup != null)
            {
                canvasGroup.alpha = 1f;
                canvasGroup.interactable = true;
                canvasGroup.blocksRaycasts = true;
            }

            Debug.Log("StageFailedScreen: Shown");
        }
    }
}
