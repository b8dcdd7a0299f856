// Stand-in for Unity's UnityEngine.Sprite and UnityEngine.Font: a sprite is a rectangle of a texture with a pivot; a font is a named asset.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        internal Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            if (texture != null) sprite.name = texture.name;
            return sprite;
        }
    }

    public class Font : Object
    {
    }
}
