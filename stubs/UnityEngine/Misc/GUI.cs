// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUILayoutUtility, GUIUtility, GUIStyle, GUIContent, GUISkin, Event): keeps state, draws nothing; a GUI.Button is clicked by a left mouse release inside it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }
    public enum ImagePosition { ImageLeft = 0, ImageAbove = 1, ImageOnly = 2, TextOnly = 3 }
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Ignore = 11, Used = 12 }

    public class GUIContent
    {
        public static GUIContent none { get { return new GUIContent(""); } }

        public GUIContent() : this("") { }
        public GUIContent(string text) : this(text, null, "") { }
        public GUIContent(Texture image) : this("", image, "") { }
        public GUIContent(string text, Texture image) : this(text, image, "") { }
        public GUIContent(string text, string tooltip) : this(text, null, tooltip) { }

        public GUIContent(string text, Texture image, string tooltip)
        {
            this.text = text;
            this.image = image;
            this.tooltip = tooltip;
        }

        public GUIContent(GUIContent src) : this(src.text, src.image, src.tooltip) { }

        public string text { get; set; }
        public Texture image { get; set; }
        public string tooltip { get; set; }
    }

    public sealed class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
        internal GUIStyleState Copy() { return new GUIStyleState { background = background, textColor = textColor }; }
    }

    [System.Serializable]
    public class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
        internal RectOffset Copy() { return new RectOffset(left, right, top, bottom); }
    }

    public sealed class GUIStyle
    {
        public GUIStyle() { name = ""; }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            normal = other.normal.Copy();
            hover = other.hover.Copy();
            active = other.active.Copy();
            focused = other.focused.Copy();
            onNormal = other.onNormal.Copy();
            padding = other.padding.Copy();
            margin = other.margin.Copy();
            font = other.font;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            richText = other.richText;
            wordWrap = other.wordWrap;
            clipping = other.clipping;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
            stretchWidth = other.stretchWidth;
            stretchHeight = other.stretchHeight;
        }

        /// <summary>Unity looks the name up in the current skin; the stand-in copies the skin's style of that name if there is one.</summary>
        public GUIStyle(string styleName) : this(GUI.skin.FindStyle(styleName) ?? new GUIStyle { name = styleName }) { }

        public static GUIStyle none { get { return new GUIStyle(); } }

        public string name { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool richText { get; set; }
        public bool wordWrap { get; set; }
        public int clipping { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public bool stretchWidth { get; set; } = true;
        public bool stretchHeight { get; set; }

        /// <summary>Height of one line of text: the font size (13 when 0, as Unity's default) plus leading.</summary>
        public float lineHeight { get { return Mathf.Round((fontSize > 0 ? fontSize : 13) * 1.15f); } }

        /// <summary>Rough size: average glyph width of 0.55 em per character.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            int size = fontSize > 0 ? fontSize : 13;
            int chars = content != null && content.text != null ? content.text.Length : 0;
            // fixedWidth and fixedHeight are not applied, and rich-text tags count as characters.
            // Unity returns the fixed size when one is set and measures real glyphs. For example,
            // "Play" at fontSize 0 gives 4 * 13 * 0.55 = 28.6 wide and 15 high, before padding.
            return new Vector2(chars * size * 0.55f + padding.horizontal, lineHeight + padding.vertical);
        }

        /// <summary>
        /// The width is ignored, so wordWrap never adds lines. Unity wraps the text to the given
        /// width and returns the taller result.
        /// </summary>
        public float CalcHeight(GUIContent content, float width) { return CalcSize(content).y; }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public Font font { get; set; }
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
        public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
        public GUIStyle textArea { get; set; } = new GUIStyle { name = "textarea" };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
        public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle" };
        public GUIStyle window { get; set; } = new GUIStyle { name = "window" };
        public GUIStyle horizontalSlider { get; set; } = new GUIStyle { name = "horizontalslider" };
        public GUIStyle horizontalSliderThumb { get; set; } = new GUIStyle { name = "horizontalsliderthumb" };
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle { name = "verticalscrollbar" };
        public GUIStyle horizontalScrollbar { get; set; } = new GUIStyle { name = "horizontalscrollbar" };
        public GUIStyle scrollView { get; set; } = new GUIStyle { name = "scrollview" };

        public GUIStyle FindStyle(string styleName)
        {
            if (styleName == null) return null;
            // Only these twelve built-in styles are searched. Unity's FindStyle also searches the
            // skin's customStyles, which this skin does not have.
            foreach (GUIStyle s in new[] { box, label, textField, textArea, button, toggle, window, horizontalSlider, horizontalSliderThumb, verticalScrollbar, horizontalScrollbar, scrollView })
            {
                if (string.Equals(s.name, styleName, System.StringComparison.OrdinalIgnoreCase)) return s;
            }
            return null;
        }

        public GUIStyle GetStyle(string styleName) { return FindStyle(styleName) ?? new GUIStyle { name = styleName }; }
    }

    public static class GUI
    {
        static GUISkin s_Skin;
        static readonly Stack<Rect> s_Groups = new Stack<Rect>();

        public static GUISkin skin
        {
            get { return s_Skin ?? (s_Skin = ScriptableObject.CreateInstance<GUISkin>()); }
            set { s_Skin = value; }
        }

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };
        public static string tooltip { get; set; } = "";

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static void Label(Rect position, Texture image) { }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, GUIContent content) { }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { }

        /// <summary>True in the frame the left mouse button is released over the button (inside the open groups).</summary>
        public static bool Button(Rect position, string text) { return Clicked(position); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Clicked(position); }
        public static bool Button(Rect position, GUIContent content) { return Clicked(position); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Clicked(position); }
        public static bool Button(Rect position, Texture image) { return Clicked(position); }

        static bool Clicked(Rect position)
        {
            foreach (Rect group in s_Groups) { position.x += group.x; position.y += group.y; }
            // Only the release is checked, so a press that began outside the button still clicks
            // it. Unity needs the press to start on the button as well. GUI.matrix and GUI.depth
            // are not applied to the hit test.
            return enabled && Input.GetMouseButtonUp(0) && position.Contains(Event.current.mousePosition);
        }

        /// <summary>Unchanged: the value given.</summary>
        public static bool Toggle(Rect position, bool value, string text) { return value; }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return value; }
        public static bool Toggle(Rect position, bool value, GUIContent content) { return value; }
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return value; }

        /// <summary>
        /// Sliders and text fields return the value given, so mouse and keyboard input never change
        /// them. In Unity, dragging or typing changes them.
        /// </summary>
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
        public static string TextField(Rect position, string text) { return text; }
        public static string TextArea(Rect position, string text) { return text; }

        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { }

        /// <summary>
        /// Groups only offset the button hit test. They do not clip, and the stack is not cleared
        /// between frames. So a BeginGroup without its EndGroup shifts every later button. Unity
        /// clips group contents to the group rectangle.
        /// </summary>
        public static void BeginGroup(Rect position) { s_Groups.Push(position); }
        public static void BeginGroup(Rect position, Texture image) { s_Groups.Push(position); }
        public static void BeginGroup(Rect position, GUIStyle style) { s_Groups.Push(position); }
        public static void EndGroup() { if (s_Groups.Count > 0) s_Groups.Pop(); }

        /// <summary>
        /// No group is pushed and the scroll position is never changed. A button inside a scroll
        /// view is therefore hit-tested without the view's offset or scrolling, unlike in Unity.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) { return scrollPosition; }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void EndScrollView(bool handleScrollWheel) { }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { }
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        /// <summary>
        /// This is always false, so GUILayout buttons can never be clicked. Unity reports clicks
        /// for them as it does for GUI.Button.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return false; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }

    public static class GUILayoutUtility
    {
        /// <summary>Nothing is laid out: a rectangle at the origin of the size the content needs.</summary>
        public static Rect GetRect(GUIContent content, GUIStyle style)
        {
            Vector2 size = style.CalcSize(content);
            return new Rect(0f, 0f, size.x, size.y);
        }

        public static Rect GetRect(float width, float height) { return new Rect(0f, 0f, width, height); }
        /// <summary>
        /// This is a fixed 1 by 1 rectangle at the origin. Unity returns the rectangle of the last
        /// control laid out.
        /// </summary>
        public static Rect GetLastRect() { return new Rect(0f, 0f, 1f, 1f); }
    }

    public class GUIUtility
    {
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }

        /// <summary>The clipboard: kept in memory. Non-public, as the game reaches it by reflection.</summary>
        internal static string systemCopyBuffer { get; set; } = "";
    }

    /// <summary>The GUI event being processed; outside OnGUI a repaint event at the current mouse position (GUI coordinates, y down).</summary>
    public sealed class Event
    {
        public static Event current
        {
            get
            {
                Vector3 m = Input.mousePosition;
                // A new event is built on each read, so Use() and any other change are lost by the
                // next read. Unity keeps one current event while OnGUI runs and returns null
                // outside it.
                return new Event { type = EventType.Repaint, mousePosition = new Vector2(m.x, Screen.height - m.y) };
            }
        }

        public EventType type { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public bool shift { get; set; }
        public bool control { get; set; }
        public bool alt { get; set; }
        public bool isMouse { get { return type <= EventType.MouseDrag || type == EventType.ScrollWheel; } }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        public void Use() { type = EventType.Used; }
    }
}
