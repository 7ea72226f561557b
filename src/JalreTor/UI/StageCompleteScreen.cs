using UnityEngine;

namespace JalreTor.UI
{
    /// <summary>
    /// The screen shown when a stage has been cleared: hidden (inactive, or its
    /// CanvasGroup faded out) until Show. Whoever calls Show pauses the game first (Time.timeScale = 0).
    /// </summary>
    public class StageCompleteScreen : MonoBehaviour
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

            Debug.Log("StageCompleteScreen: Shown");
        }
    }
}
