// Stand-in for Unity's Font and CharacterInfo: data holders; no glyphs are rasterised.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font() { name = ""; }
        public Font(string name) { this.name = name; }

        public Material material { get; set; }
        public int fontSize { get; set; }
        public int lineHeight { get; set; }
        public CharacterInfo[] characterInfo { get; set; } = new CharacterInfo[0];
        public bool dynamic { get { return true; } }

        /// <summary>
        /// This is always true, whatever the character. Unity checks whether the font has a glyph
        /// for it.
        /// </summary>
        public bool HasCharacter(char c) { return true; }

        public bool GetCharacterInfo(char ch, out CharacterInfo info)
        {
            foreach (CharacterInfo ci in characterInfo)
            {
                if (ci.index == ch)
                {
                    info = ci;
                    return true;
                }
            }
            info = new CharacterInfo { index = ch };
            return false;
        }
    }

    public struct CharacterInfo
    {
        public int index;
        /// <summary>Texture coordinates of the glyph (Unity 4 layout, still read by the game).</summary>
        public Rect uv;
        public Rect vert;
        public float width;
        public int size;
        public FontStyle style;
        public bool flipped;
        public int advance;
    }
}
