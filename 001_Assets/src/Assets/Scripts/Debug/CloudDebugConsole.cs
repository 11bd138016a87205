/*
 * Keeps a rolling buffer of colour-tagged log lines and draws it with Unity's immediate-mode GUI
 * as a strip along the bottom of the screen. Log can be called at any time and only fills the
 * queue. Render has to be called from a GUI pass and does nothing while Visible is false. The
 * first visible Render runs Initalise, which builds the textures and style; its line height then
 * fixes the strip height that the three layout rectangles share. Render draws a toolbar with an
 * auto-scroll toggle above a scroll view, which holds every buffered line joined into one
 * rich-text label.
 */
namespace Our {

public class CloudDebugConsole {
    private const string TAG = "CloudDebugConsole: ";
    /// <summary>
    /// Limits buffered lines, not messages: a message with three line breaks takes four slots.
    /// Initalise also uses it to size the strip before capping.
    /// </summary>
    private const int MaxQueueSize = 100;
    private const int FontSize = 14;
    /// <summary>
    /// Pixels reserved for the scroll bars. The strip is this much taller than the visible log
    /// area, and the label is this much narrower than the screen.
    /// </summary>
    private const float ScrollSize = 16.0f;
    private const float MaxLogOnScreenHeight = 200.0f;

    public enum MessageType
    {
        Information,
        Warning,
        Error
    }

    public bool Visible { get; set;  }

    private System.Collections.Generic.Queue<string> _Log = new System.Collections.Generic.Queue<string>();

    private bool _AutoScrollToEnd = true;

    public CloudDebugConsole() {
        Visible = false;
    }

    /// <summary>
    /// The colour tag wraps the whole message before it is split, so in a multi-line message only
    /// the first line holds the opening tag and only the last holds the closing one. An unknown
    /// type is logged as an error, but its text is still queued without colour.
    /// </summary>
    public void Log(string message, MessageType type) {
        switch (type)
        {
            case MessageType.Information:
                message = "<color=white>" + message + "</color>";
                break;
            case MessageType.Warning:
                message = "<color=yellow>" + message + "</color>";
                break;
            case MessageType.Error:
                message = "<color=red>" + message + "</color>";
                break;
            default:
                UnityEngine.Debug.LogError("Not supported MessageType!");
                break;
        }

        var splittedMessage= message.Split('\n');
        for (var i = 0; i < splittedMessage.Length; ++i)
        {
            _Log.Enqueue(splittedMessage[i]);

            // Trimming after each enqueue keeps the queue at 100 lines at most; with 98 queued, a
            // five-line message drops the three oldest.
            if (_Log.Count > MaxQueueSize)
                _Log.Dequeue();
        }
    }

    public void Render() {

        if (!Visible)
            return;

        if (!_Initalised)
        {
            Initalise();
        }

        // Content height grows with the line count. For example, 30 lines at a line height of 16
        // give 480, which is taller than a 200-pixel strip, so the view scrolls.
        _LogHeight = _Log.Count*_LogBackGroundStyle.lineHeight;

        UnityEngine.GUI.BeginGroup(ToolBarRect, _ConsoleBackgroudTexture);

        _AutoScrollToEnd = UnityEngine.GUI.Toggle(new UnityEngine.Rect(UnityEngine.Screen.width - 200, 0, MaxLogOnScreenHeight, 20), _AutoScrollToEnd, "Automatically scroll to end");

        UnityEngine.GUI.EndGroup();

        // Asking for a y equal to the whole content height moves the view to its end on every
        // frame while the toggle is on, overriding any scrolling the user did.
        if (_AutoScrollToEnd)
            _LogScrollPos = new UnityEngine.Vector2(_LogScrollPos.x, LogRect.height);

        _LogScrollPos = UnityEngine.GUI.BeginScrollView(ScrollRect, _LogScrollPos, LogRect, true, true);

        // Join all the lines
        var log = string.Join("\n", _Log.ToArray());

        // Display it
        UnityEngine.GUI.Label(LogRect, log, _LogBackGroundStyle);

        UnityEngine.GUI.EndScrollView();
    }

    private UnityEngine.Rect ToolBarRect
    {
        get
        {
            return new UnityEngine.Rect(0, UnityEngine.Screen.height - _LogOnScreenHeight - ScrollSize - 22.0f , UnityEngine.Screen.width, 22.0f);
        }
    }

    private UnityEngine.Rect ScrollRect
    {
        get
        {
            return new UnityEngine.Rect(0, UnityEngine.Screen.height - _LogOnScreenHeight - ScrollSize, UnityEngine.Screen.width, _LogOnScreenHeight + ScrollSize);
        }
    }

    private UnityEngine.Rect LogRect
    {
        get
        {
            // The label is never shorter than the visible strip, so a nearly empty log still fills
            // the dark background.
            float height = _LogHeight < _LogOnScreenHeight ? _LogOnScreenHeight : _LogHeight;

            return new UnityEngine.Rect(0, UnityEngine.Screen.height - _LogOnScreenHeight - ScrollSize, UnityEngine.Screen.width - ScrollSize, height);
        }
    }

    private UnityEngine.Texture2D _LogTexture;
    private UnityEngine.Texture2D _ConsoleBackgroudTexture;

    private UnityEngine.GUIStyle _LogBackGroundStyle;
    private float _LogOnScreenHeight;

    private float _LogHeight;
    private UnityEngine.Vector2 _LogScrollPos;
    private bool _Initalised;

    private void Initalise() {

        if (_Initalised)
            return;
            
        // One-pixel textures that the GUI stretches as flat backgrounds: half-transparent grey
        // behind the toolbar and near-opaque black behind the log text.
        _ConsoleBackgroudTexture = new UnityEngine.Texture2D(1, 1, UnityEngine.TextureFormat.RGBA32, false);
        _ConsoleBackgroudTexture.SetPixel(0, 0, new UnityEngine.Color(0.3f, 0.3f, 0.3f, 0.5f));
        _ConsoleBackgroudTexture.Apply();

        _LogTexture = new UnityEngine.Texture2D(1, 1, UnityEngine.TextureFormat.RGBA32, false);
        _LogTexture.SetPixel(0, 0, new UnityEngine.Color(0.0f, 0.0f, 0.0f, 0.9f));
        _LogTexture.Apply();

        _LogBackGroundStyle = new UnityEngine.GUIStyle
        {
            richText = true,
            fontSize = FontSize,
            normal = new UnityEngine.GUIStyleState { background = _LogTexture }
        };

        // The strip would fit every buffered line but is capped at 200 pixels. With a line height
        // of 16, 100 lines would need 1600, so 200 is used.
        _LogOnScreenHeight = _LogBackGroundStyle.lineHeight * MaxQueueSize;

        if (_LogOnScreenHeight > MaxLogOnScreenHeight)
            _LogOnScreenHeight = MaxLogOnScreenHeight;

        _Initalised = true;
    }

}

}
