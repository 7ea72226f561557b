/*
 * Toggles this object's Image between its starting alpha and fadedAlpha on each click, and hides
 * or shows the RawImage under the GameObject named targetMovieName to match. Enabling the
 * component restores the unfaded state, re-shows the movie image and resets the speed label to
 * x1.00. The movie is looked up once in Awake, so an object created or renamed later is not found.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ToggleMovieImage : MonoBehaviour, IPointerClickHandler
{
    public string targetMovieName = "homeMovie";

    public Text speedLabel;

    public float fadedAlpha = 0.5f;

    private Image image;
    private float originalAlpha = 1f;
    private bool isFaded = false;

    private RawImage targetRaw;

    void Awake()
    {
        // The starting alpha is captured once here and reused by every restore.
        image = GetComponent<Image>();
        if (image != null)
            originalAlpha = image.color.a;

        // --- homeMovie 名のGameObjectを探す ---
        GameObject go = GameObject.Find(targetMovieName);
        if (go)
        {
            // includeInactive is true, so a RawImage on an inactive child is still found.
            targetRaw = go.GetComponentInChildren<RawImage>(true);
        }
    }

    void OnEnable()
    {
        Restore();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Without an Image, clicks change nothing, including the movie visibility.
        if (image == null) return;

        isFaded = !isFaded;
        ApplyAlpha(isFaded ? fadedAlpha : originalAlpha);

        // --- homeMovieに描画あり？ trueなら描画なし（Skip済）---
        if (targetRaw)
        {
            // The movie image is hidden while faded and shown again when unfaded.
            targetRaw.enabled = !isFaded;
        }
    }

    public void UpdateSpeedLabel(float speed)
    {
        if (speedLabel != null)
        {
            // Two decimals are kept: a speed of 1.5 shows as "x1.50".
            speedLabel.text = $"x{speed:0.00}\n[↑↓で切替]";
        }
    }

    public void Restore()
    {
        isFaded = false;
        ApplyAlpha(originalAlpha);

        // --- スキップしたフラグをもとに戻す ---
        if (targetRaw)
        {
            targetRaw.enabled = true;
        }

        UpdateSpeedLabel(1f);
    }

    private void ApplyAlpha(float alpha)
    {
        if (image == null) return;
        var c = image.color;
        c.a = alpha;
        image.color = c;
    }
}
