/*
 * Asset of tunable values for the debug menu and on-screen log, read through getter properties.
 * Two methods turn the font settings into label styles scaled for screen density. _Font, _FontSize
 * and _LogFontSize have no getters and reach callers only through those styles.
 */
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Layout and look of the debug menu and the on-screen log. Positions and sizes are fractions of the screen.
	/// </summary>
	public class DebugConfig : ScriptableObject
	{
		protected const string TAG = "DebugConfig: ";

		[Header("Menu")]
		[SerializeField] private Font _Font = null;
		[SerializeField] private int _FontSize = 14;
		[SerializeField] private Vector2 _DebugGuiSwitchPosition = new Vector2(0.9f, 0.0f);
		[SerializeField] private Vector2 _MenuPosition = new Vector2(0.02f, 0.05f);
		[Tooltip("x: menu width in screen widths, y: item height in lines")]
		[SerializeField] private Vector2 _MenuDimensions = new Vector2(0.15f, 1.5f);
		[SerializeField] private int _MenuMaxItemsPerColumn = 20;
		[SerializeField] private Color _MenuGroupColor = Color.white;
		[SerializeField] private Color _MenuActiveGroupColor = Color.yellow;

		[Header("Log")]
		[SerializeField] private int _LogFontSize = 12;
		[SerializeField] private Vector2 _LogPosition = new Vector2(0.0f, 0.0f);
		[SerializeField] private float _LogWidth = 1.0f;
		[SerializeField] private float _LogLineWidth = 2000.0f;
		[SerializeField] private int _LogVisibleMessageLimit = 10;
		[SerializeField] private int _LogMessageLimit = 200;
		[SerializeField] private float _LogMessageLifetime = 5.0f;
		[SerializeField] private Color _LogMessageColor = Color.white;

		public Vector2 DebugGuiSwitchPosition { get { return _DebugGuiSwitchPosition; } }
		public Vector2 MenuPosition { get { return _MenuPosition; } }
		public Vector2 MenuDimensions { get { return _MenuDimensions; } }
		public int MenuMaxItemsPerColumn { get { return _MenuMaxItemsPerColumn; } }
		public Color MenuGroupColor { get { return _MenuGroupColor; } }
		public Color MenuActiveGroupColor { get { return _MenuActiveGroupColor; } }
		public Vector2 LogPosition { get { return _LogPosition; } }
		public float LogWidth { get { return _LogWidth; } }
		public float LogLineWidth { get { return _LogLineWidth; } }
		public int LogVisibleMessageLimit { get { return _LogVisibleMessageLimit; } }
		public int LogMessageLimit { get { return _LogMessageLimit; } }
		public float LogMessageLifetime { get { return _LogMessageLifetime; } }
		public Color LogMessageColor { get { return _LogMessageColor; } }

		/// <summary>
		/// Style of the debug menu items, its font scaled to the screen's DPI.
		/// </summary>
		public GUIStyle GetConfiguredGuiStyle()
		{
			// The menu style takes the group colour; the active group colour is exposed only
			// through its property.
			return CreateStyle(_FontSize, _MenuGroupColor);
		}

		/// <summary>
		/// Style of the log messages, its font scaled to the screen's DPI.
		/// </summary>
		public GUIStyle GetConfiguredLogGuiStyle()
		{
			return CreateStyle(_LogFontSize, _LogMessageColor);
		}

		private GUIStyle CreateStyle(int fontSize, Color color)
		{
			// GUI.skin may only be read inside OnGUI, so both style getters must be called from
			// there. Each call copies the skin's label style into a new GUIStyle.
			GUIStyle style = new GUIStyle(GUI.skin.label);
			style.font = _Font;
			// Scales by the square root of the DPI ratio to 96: size 14 at 384 dpi gives 14 * 2 =
			// 28, and at 96 dpi it stays 14. If Screen.dpi reports 0 the size becomes 0, which
			// GUIStyle treats as the font's default size.
			style.fontSize = Mathf.RoundToInt(fontSize * Mathf.Sqrt(Screen.dpi / 96.0f));
			style.normal.textColor = color;
			return style;
		}
	}
}
