// Stand-in for Unity's ColorUtility: colours to and from HTML hex strings.
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        static string Byte(float c) { return ((int)Mathf.Round(Mathf.Clamp01(c) * 255f)).ToString("X2"); }

        public static string ToHtmlStringRGB(Color color) { return Byte(color.r) + Byte(color.g) + Byte(color.b); }
        public static string ToHtmlStringRGBA(Color color) { return Byte(color.r) + Byte(color.g) + Byte(color.b) + Byte(color.a); }

        /// <summary>#RGB, #RGBA, #RRGGBB or #RRGGBBAA (the # is optional).</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString)) return false;
            // Text without # is read as hex here, and no colour names are known. Unity parses such
            // text as a name, such as red.
            string s = htmlString.StartsWith("#") ? htmlString.Substring(1) : htmlString;
            if (s.Length == 3 || s.Length == 4)
            {
                var wide = new System.Text.StringBuilder();
                foreach (char ch in s) wide.Append(ch).Append(ch);
                s = wide.ToString();
            }
            if ((s.Length != 6 && s.Length != 8) || !uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v)) return false;
            if (s.Length == 6) v = (v << 8) | 0xFF;
            color = new Color(((v >> 24) & 0xFF) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }
}
