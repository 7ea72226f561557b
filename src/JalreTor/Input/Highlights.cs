using JalreTor.UI;

namespace JalreTor.Input
{
    /// <summary>
    /// Keeps the one highlighted button: highlighting another lets the previous one go.
    /// </summary>
    public class Highlights
    {
        HighlightableButtonUI highlightedButton;

        public void Highlight(HighlightableButtonUI button)
        {
            if (highlightedButton != null && highlightedButton != button)
            {
                highlightedButton.IsHighlighted = false;
            }

            highlightedButton = button;
            button.IsHighlighted = true;
        }

        public void StopHighlighting(HighlightableButtonUI button)
        {
            button.IsHighlighted = false;
            if (highlightedButton == button) highlightedButton = null;
        }

        /// <summary>
        /// Called when the highlighted button has moved: it is marked again, and one destroyed
        /// since (equal to null) is let go.
        /// </summary>
        public void RefreshHighlight()
        {
            if (highlightedButton == null)
            {
                highlightedButton = null;
                return;
            }
            highlightedButton.IsHighlighted = true;
        }
    }
}
