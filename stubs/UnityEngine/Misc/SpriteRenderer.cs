// Stand-in for Unity's SpriteRenderer: keeps sprite, color and flips; bounds follow the sprite and the transform.
namespace UnityEngine
{
    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public sealed class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public bool flipX { get; set; }
        [field: SerializeField] public bool flipY { get; set; }
        [field: SerializeField] public SpriteDrawMode drawMode { get; set; }
        [field: SerializeField] public Vector2 size { get; set; }

        /// <summary>
        /// Bounds here ignore drawMode and size; Unity sizes sliced and tiled sprites by size.
        /// </summary>
        internal override Bounds? LocalBounds()
        {
            if (sprite == null) return null;
            Bounds b = sprite.bounds;
            Vector3 c = b.center;
            if (flipX) c.x = -c.x;
            if (flipY) c.y = -c.y;
            return new Bounds(c, b.size);
        }
    }
}
