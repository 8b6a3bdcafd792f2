// Stand-in for UnityEngine.Sprite: a rectangle of a texture with a pivot, measured in world units.
namespace UnityEngine
{
    public class Sprite : Object
    {
        internal Texture2D Texture;
        internal Rect Rect;
        internal Vector2 Pivot;

        /// <summary>A blank sprite, as a scene would reference: 16 by 16 pixels, pivot at the centre.</summary>
        internal Sprite()
        {
            Rect = new Rect(0f, 0f, 16f, 16f);
            Pivot = new Vector2(0.5f, 0.5f);
        }

        public float pixelsPerUnit => 100f;

        /// <summary>The rect in world units, centred on the pivot.</summary>
        public Bounds bounds =>
            new Bounds(
                new Vector3((0.5f - Pivot.x) * Rect.width / pixelsPerUnit, (0.5f - Pivot.y) * Rect.height / pixelsPerUnit, 0f),
                new Vector3(Rect.width / pixelsPerUnit, Rect.height / pixelsPerUnit, 0f));

        /// <summary>pivot is relative to the rect (0.5, 0.5 = centre).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { Texture = texture, Rect = rect, Pivot = pivot, name = texture.name };
    }
}
