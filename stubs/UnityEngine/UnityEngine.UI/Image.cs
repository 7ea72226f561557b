// Stand-in for the Unity engine (UnityEngine.UI.Image): not the project's own code.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        private float fill = 1f;

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get => overrideField ?? sprite; set => overrideField = value; }
        private Sprite overrideField;
        public Type type { get; set; } = Type.Simple;
        public FillMethod fillMethod { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public bool preserveAspect { get; set; }
        public bool fillCenter { get; set; } = true;
        public override void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }
}
