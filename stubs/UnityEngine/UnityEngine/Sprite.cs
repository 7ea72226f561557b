// Stand-in for the Unity engine (Sprite): not the project's own code.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }

        /// <summary>A sprite of the rect of texture (the host's way to make one); it takes the texture's name.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { rect = rect, name = texture != null ? texture.name : "" };
    }
}
