// Stand-in for Unity's CanvasRenderer: keeps the colour and alpha that UI fades set; it draws nothing.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;

        public bool cull { get; set; }
        public bool cullTransparentMesh { get; set; }
        public bool hasMoved { get { return false; } }
        public int absoluteDepth { get; internal set; } = -1;
        public int materialCount { get; set; }

        public Color GetColor() { return m_Color; }
        public void SetColor(Color color) { m_Color = color; }
        public float GetAlpha() { return m_Color.a; }

        public void SetAlpha(float alpha)
        {
            Color c = m_Color;
            c.a = alpha;
            m_Color = c;
        }

        /// <summary>
        /// No-ops in this stub; Unity clears the mesh or sets its material and texture.
        /// </summary>
        public void Clear() { }
        public void SetMaterial(Material material, Texture texture) { }
        public void SetTexture(Texture texture) { }
    }
}
