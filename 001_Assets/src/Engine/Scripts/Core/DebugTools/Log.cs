/*
 * Runs a singleton on-screen debug log that collects text from two sources: Unity's own log
 * callback fills `_UnityMessageList`, and `PrintInternal` fills `_MessageList`. Both lists keep
 * the newest entry at index 0 and are capped by the configured message limit. Each entry carries a
 * filter code, and filters are matched by the hash of their name. The filters live in the
 * `LogOptions` asset and appear as checkboxes in the debug menu's "Log" group. When the log is
 * visible, `OnGUI` draws a toolbar and one of the two lists; otherwise it draws an overlay of
 * unexpired messages. `Update` measures FPS, and `LateUpdate` ages messages with RealTime's
 * pause-independent delta. `Awake` must set `_DebugConfig` before `Start` builds styles from it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Our
{
	/// <summary>
	/// Unity adds these three components to the same GameObject whenever Log is added.
	/// </summary>
	[RequireComponent(typeof(DebugMenu))]
	[RequireComponent(typeof(RealTime))]
	[RequireComponent(typeof(DebugManager))]
	public class Log : MonoBehaviour
	{
		/// <summary>
		/// A named visibility switch; `code` caches the hash of `name`, so messages and menu
		/// checkboxes can find the filter through `GetFilter`.
		/// </summary>
		[Serializable]
		public class Filter
		{
			public string name;
			[HideInInspector]
			public int code;
			public bool visible;

			public Filter(string _name)
			{
				name = _name;
				code = name.GetHashCode();
				visible = true;
			}
		}
	
		/// <summary>
		/// `_TimeLeft` counts down every `LateUpdate`. `_Logged` marks messages that
		/// `RemoveOldMessages` keeps after they expire.
		/// </summary>
		protected class Message
		{
			public string _Text = string.Empty;
			public string _Stack = string.Empty;
			public float _TimeLeft;
			public int _FilterCode;
			public bool _Logged;
			
			/// <summary>
			/// Used by `PrintInternal`, which creates one of these per line of text.
			/// </summary>
			public Message(string text, float timeLeft, int filterCode, bool logged)
			{
				_Text = text;
				_TimeLeft = timeLeft;
				_FilterCode = filterCode;
				_Logged = logged;
			}

			/// <summary>
			/// Used by `OnUnityLog`; the stack trace is kept for the "Show details" view.
			/// </summary>
			public Message(string text, string stack, float timeLeft, int filterCode)
			{
				_Text = text;
				_Stack = stack;
				_FilterCode = filterCode;
				_Logged = true;
			}
		}

		/// <summary>
		/// A second instance destroys its own GameObject at once and returns before touching any
		/// shared state.
		/// </summary>
		protected void Awake()
		{
			if (_Instance != null)
			{
				Debug.Log(TAG + "Instance already exists!");
				DestroyImmediate(gameObject);
				return;
			}

			_Instance = this;
			DontDestroyOnLoad(gameObject);


			_MessageList = new List<Message>();
			_UnityMessageList = new List<Message>();
			// If the component ends up disabled here, Unity never calls its `Start`, so
			// `OnUnityLog` is never subscribed.
			enabled = DebugManager.Get().enabled;
			_DebugConfig = DebugManager.Get().DebugConfig;


			// Returns before the menu group is created, so a missing asset leaves no Log
			// checkboxes.
			if (_LogOptions == null)
			{
				Debug.LogError(TAG + "LogOptions are missing.");
				enabled = false;
				return;
			}	
			
			DebugMenuGroup group = DebugMenu.Get().AddGroup("Log");
			
			// The getter ignores the checkbox label; the setter writes straight into the shared
			// `LogOptions` asset.
			group.AddCheckbox("Keep Log Visible", (string name) =>
			{
				return _LogOptions._IsLogVisible;
			},
			SetLogVisible);

			group.AddCheckbox("Overlay Log Active", (string name) =>
			{
				return _LogOptions._DisplayOverlayLog;
			},
			SetLogOverlay);

			// With fewer than three filters the list is reset to Default, Warning and Error.
			// `OnUnityLog` relies on index 0 and on the names "Warning" and "Error".
			if (_LogOptions.FilterList.Count < 3)
			{
				
				_LogOptions.FilterList.Clear();
				_LogOptions.FilterList.Add(new Filter("Default"));
				_LogOptions.FilterList.Add(new Filter("Warning"));
				_LogOptions.FilterList.Add(new Filter("Error"));

				group.AddCheckbox("Default", GetCheckboxValue, SetCheckboxValue);
				group.AddCheckbox("Warning", GetCheckboxValue, SetCheckboxValue);
				group.AddCheckbox("Error", GetCheckboxValue, SetCheckboxValue);

				Debug.LogWarning(TAG + "LogOptions are empty, creating new list.");
			}
			else
			{		
				for (int i=0; i < _LogOptions.FilterList.Count; i++)
				{	 		
					// Checkbox labels must equal filter names, because `GetCheckboxValue` and
					// `SetCheckboxValue` find the filter by hashing the label.
					group.AddCheckbox(_LogOptions.FilterList[i].name, GetCheckboxValue, SetCheckboxValue);
				}
			}
	
        }

		/// <summary>
		/// Depends on `_DebugConfig` from `Awake`. Subscribing here means anything Unity logged
		/// earlier, including `Awake`'s own warnings, is not captured.
		/// </summary>
		protected void Start()
		{
			_MessageStyle = new GUIStyle(_DebugConfig.GetConfiguredLogGuiStyle());
			_MessageStyle.richText = true;
			_MessageHeight = _MessageStyle.lineHeight;
			_ScrollbarSize = DebugManager.AdjustToDPISqr(_ScrollbarSize);
	
			// add OnUnityLog to the callback list
			Application.logMessageReceived += OnUnityLog;
		}

		/// <summary>
		/// Shows FPS as frames over elapsed time every half second, e.g. 31 frames in 0.52 s gives
		/// 59.6. The half-second blocks add up into an average refreshed once at least 5 s have
		/// gathered. It uses the pause-independent delta, so the readout keeps moving while the
		/// game is paused.
		/// </summary>
		protected void Update()
		{
			_FpsFrames++;
			_FpsTime += RealTime.PauseIndependentDeltaTime;
			if (_FpsTime >= 0.5F) // update every half a second
			{
				_Fps = _FpsFrames/_FpsTime;
				_FpsFramesAvg += _FpsFrames;
				_FpsTimeAvg += _FpsTime;
				_FpsFrames = 0;
				_FpsTime = 0;
				if (_FpsTimeAvg >= 5.0f) // update average every 5 seconds
				{
					_FpsAvg = _FpsFramesAvg/_FpsTimeAvg;
					_FpsFramesAvg = 0;
					_FpsTimeAvg = 0;
				}
			}
		}

		protected void LateUpdate()
		{
			// Ages and drops messages after `Update` and before the frame's GUI passes.
			RemoveOldMessages();
		}
	
		protected void OnGUI()
		{
			// A lower depth draws on top of GUI scripts that use a higher depth.
			GUI.depth = -1;
			
			if (IsVisible)
			{
				// background
				GUI.Box(
					new Rect(
						Screen.width 	* _DebugConfig.LogPosition.x + 10,
						Screen.height * (1.0f - _DebugConfig.LogPosition.y) - (_DebugConfig.LogVisibleMessageLimit + 1.5f) * _MessageHeight - _ScrollbarSize - 10,
						Screen.width 	* _DebugConfig.LogWidth 		- 20,
						_DebugConfig.LogVisibleMessageLimit * (_MessageHeight + 1.5f) + _ScrollbarSize + 10),
				 	string.Empty);
				

				// These styles are built lazily here because `GUI.skin` can only be read inside
				// `OnGUI`.
				if (_ButtonStyle == null)
				{
					_ButtonStyle = new GUIStyle(GUI.skin.button);
					_ButtonStyle.font = _MessageStyle.font;
					_ButtonStyle.fontSize = _MessageStyle.fontSize;					
				}

				{
					// `GUIStyleState` is a reference type, so setting `states.textColor` recolours
					// `_ButtonStyle.normal` itself. The buttons turn red while a message has
					// arrived on a hidden filter.
					GUIStyleState states = _ButtonStyle.normal;
					Color color =  _NewMessageWarning ? Color.red : _MessageStyle.normal.textColor;
					_ButtonStyle.hover.textColor = color;
					states.textColor = color;									
				}

				if (_ToggleStyle == null)
				{
					_ToggleStyle = new GUIStyle(GUI.skin.toggle);
					_ToggleStyle.font = _MessageStyle.font;
					_ToggleStyle.fontSize = _MessageStyle.fontSize;	
				}

				if (_VerticalScrollStyle == null)
				{	
					_VerticalScrollStyle = new GUIStyle(GUI.skin.verticalScrollbar);
					_VerticalScrollStyle.font = _MessageStyle.font;
					_VerticalScrollStyle.fontSize = _MessageStyle.fontSize;
					_VerticalScrollStyle.fixedWidth = _ScrollbarSize;
				}

				if (_HorizontalScrollStyle == null)
				{	
					_HorizontalScrollStyle = new GUIStyle(GUI.skin.horizontalScrollbar);
					_HorizontalScrollStyle.font = _MessageStyle.font;
					_HorizontalScrollStyle.fontSize = _MessageStyle.fontSize;
					_HorizontalScrollStyle.fixedHeight = _ScrollbarSize;
				}
			
				// Splits the log width into six equal toolbar cells with 10 px gaps. For example,
				// a 1920 px screen with `LogWidth` 0.5 gives (960 − 20) / 6 − 10 ≈ 146.7 px.
				float buttonWidth = (Screen.width * _DebugConfig.LogWidth - 20) / 6 - 10;
				Rect textRect = new Rect(
					Screen.width 	* _DebugConfig.LogPosition.x + 10,
					Screen.height * (1.0f - _DebugConfig.LogPosition.y) - _MessageHeight * 1.5f - 5,
					buttonWidth, 
					_MessageHeight * 1.5f);
				
				if (GUI.Button(textRect, _LogOptions._UnityLogActive ? "Switch to Log" : "Switch to Unity", _ButtonStyle))
				{
					OnSwitchButton();
				}
				
				
					textRect.x += buttonWidth + 10;
				if (GUI.Button(textRect, "Clear", _ButtonStyle))
				{
					OnClearButton();
				}
				

				textRect.x += buttonWidth + 10;
				_AutoScroll = GUI.Toggle(textRect, _AutoScroll, "AutoScroll", _ToggleStyle);
				

				textRect.x += buttonWidth + 10;
				GUI.Label(textRect, "FPS: " + _Fps.ToString("F1"), _MessageStyle);


				textRect.x += buttonWidth + 10;
				GUI.Label(textRect, "Average FPS: " + _FpsAvg.ToString("F1"), _MessageStyle);

				
				textRect.x += buttonWidth + 10;
				// Uses mission time when a `CombatSceneController` exists. Only the `Minutes` and
				// `Seconds` parts are shown, so 3725 s displays as "2:05".
				TimeSpan timeSpan = TimeSpan.FromSeconds(CombatSceneController.Get() == null ? Time.timeSinceLevelLoad : CombatSceneController.Get().GetCurrentMissionTimeSeconds());
				GUI.Label(textRect, "Time: " + String.Format("{0:0}:{1:00}", timeSpan.Minutes, timeSpan.Seconds), _MessageStyle);

	
				//scroll area
				if (_LogOptions._UnityLogActive)
				{
					DrawUnityLog();
				}
				else
				{
					DrawLog();
				}

			}
			else if (_LogOptions._DisplayOverlayLog)
			{
				DrawOverlayLog();
			}
		}

		/// <summary>
		/// The content rect is raised by its own height, and rows are then laid upward from its
		/// bottom edge. This puts index 0, the newest entry, at the bottom, and the content is
		/// always at least `LogVisibleMessageLimit` + 1 lines tall.
		/// </summary>
		private void DrawUnityLog()
		{
	
			//scroll area
			Rect scrollWindowRect = new Rect(
                Screen.width 	* _DebugConfig.LogPosition.x + 10,
			    Screen.height * (1.0f - _DebugConfig.LogPosition.y) - _ScrollbarSize - (_DebugConfig.LogVisibleMessageLimit + 1.5f) * _MessageHeight - 10,
				Screen.width 	* _DebugConfig.LogWidth 		- 20,
				_DebugConfig.LogVisibleMessageLimit * _MessageHeight + _ScrollbarSize);
			
			Rect scrollContentRect = new Rect(
				0,
				scrollWindowRect.height,
				Mathf.Max(_DebugConfig.LogLineWidth, scrollWindowRect.width - _ScrollbarSize),
				(Mathf.Max(_DebugConfig.LogVisibleMessageLimit, _UnityMessageList.Count) + 1) * _MessageHeight);
			

			// adjust position to make it scroll from bottom to top with newest messages at bottom
			scrollContentRect.y -= scrollContentRect.height + _ScrollbarSize + 5;
				
			// Jumps to the bottom only once per batch of new Unity messages, and never while a
			// detail view is open.
			if (_AutoScroll && _NewMessageUnity && _ActiveDetailedMessage == null)
			{ // scroll to bottom
				_NewMessageUnity = false;
				_ScrollPositionUnity = new Vector2(_ScrollPositionUnity.x, scrollContentRect.height);
			}
			
			Vector2 newPos = new Vector2(_ScrollPositionUnity.x, _ScrollPositionUnity.y);
			newPos = GUI.BeginScrollView(scrollWindowRect, newPos, scrollContentRect, true, true, _HorizontalScrollStyle, _VerticalScrollStyle);
			_ScrollPositionUnity = newPos;

			// move up for first visible string line
			scrollContentRect.y += scrollContentRect.height;

			scrollContentRect.height = _MessageHeight;
			
			Rect button = new Rect(scrollContentRect);
			button.width = Screen.width  * _DebugConfig.LogWidth / 10;
			scrollContentRect.x += button.width + 10;

			// While a message is selected, the list is replaced by a Close button and the stack
			// lines drawn upward from last to first. That leaves the first stack line directly
			// under the message text.
			if (_ActiveDetailedMessage != null)
			{
				scrollContentRect.y -= _MessageHeight;
				button.y -= _MessageHeight;
				if (GUI.Button(button, "Close", _ButtonStyle))
				{
					_ActiveDetailedMessage = null;
				}
				else
				{
					string[] lines = _ActiveDetailedMessage._Stack.Split('\n');
	
					for (int i = lines.Length-1; i >= 0 ; --i)
					{
						scrollContentRect.y -= _MessageHeight;
						GUI.Label(scrollContentRect, "  " + lines[i], _MessageStyle);
					}
					scrollContentRect.y -= _MessageHeight;
					GUI.Label(scrollContentRect, _ActiveDetailedMessage._Text, _MessageStyle);
				}
			}
			else
			{
				//text
				for (int i=0; i < _UnityMessageList.Count; i++)
				{
					// Messages whose code matches no filter are still drawn.
					Filter filter = GetFilter(_UnityMessageList[i]._FilterCode);
					if (filter == null || filter.visible)
					{
						scrollContentRect.y -= _MessageHeight;
						button.y -= _MessageHeight;

						if (GUI.Button(button, "Show details", _ButtonStyle))
						{
							_ActiveDetailedMessage = _UnityMessageList[i];
							// Opening details resets the vertical scroll so the detail view starts
							// in place.
							_ScrollPositionUnity.y = GetScrollWindowRect().height;
						}
						GUI.Label(scrollContentRect, _UnityMessageList[i]._Text, _MessageStyle);
					}
				}
			}
			GUI.EndScrollView();
		}

		/// <summary>
		/// Gives the same rectangle that `DrawUnityLog` builds inline; `DrawLog` and the details
		/// button use it.
		/// </summary>
		private Rect GetScrollWindowRect()
		{
			Rect scrollWindowRect = new Rect(
				Screen.width 	* _DebugConfig.LogPosition.x + 10,
				Screen.height * (1.0f - _DebugConfig.LogPosition.y) - _ScrollbarSize - (_DebugConfig.LogVisibleMessageLimit + 1.5f) * _MessageHeight - 10,
				Screen.width 	* _DebugConfig.LogWidth 		- 20,
				_DebugConfig.LogVisibleMessageLimit * _MessageHeight + _ScrollbarSize);
			return scrollWindowRect;
		}

		private void DrawLog()
		{
			// Each visible entry is prepended with a leading newline, so index 0 (newest) ends up
			// last in the string, at the bottom of the label.
			string text = string.Empty;

			for (int i=0; i < _MessageList.Count; i++)
			{
				Filter filter = GetFilter(_MessageList[i]._FilterCode);
				if (filter == null || filter.visible)
				{
					text = "\n" + filter.name + ": " + _MessageList[i]._Text + text;
				}
			}

			//scroll area
			Rect scrollWindowRect = GetScrollWindowRect();
			Rect scrollContentRect = new Rect(
				0,
				scrollWindowRect.height,
				Mathf.Max(_DebugConfig.LogLineWidth, scrollWindowRect.width - _ScrollbarSize),
				(Mathf.Max(_DebugConfig.LogVisibleMessageLimit, _MessageList.Count) + 1) * _MessageHeight);
		
			scrollContentRect.y -= scrollContentRect.height + _ScrollbarSize + 5;
			// `_NewMessage` is set by `PrintInternal`, and is cleared only here when AutoScroll is
			// on.
			if (_AutoScroll && _NewMessage)
			{ // scroll to bottom
				_NewMessage = false;
				_ScrollPosition = new Vector2(_ScrollPosition.x, scrollContentRect.height);
			}
			
			_ScrollPosition = GUI.BeginScrollView(scrollWindowRect, _ScrollPosition, scrollContentRect, true, true, _HorizontalScrollStyle, _VerticalScrollStyle);
			GUI.Label(scrollContentRect, text, _MessageStyle); //text
			GUI.EndScrollView();

		
		}
	
		/// <summary>
		/// Rows climb from the bottom as `_VisibleMessages` grows, so the newest unexpired message
		/// sits lowest. Expired entries are skipped, including logged ones that `RemoveOldMessages`
		/// keeps.
		/// </summary>
		private void DrawOverlayLog()
		{
			_VisibleMessages = 0;
			for (int i=0; i < _MessageList.Count; i++)
			{
				if (_MessageList[i]._TimeLeft < 0)
				{
					continue;
				}
				Filter filter = GetFilter(_MessageList[i]._FilterCode);
				if (filter == null || filter.visible)
				{
					float yPos = Screen.height * (1.0f - _DebugConfig.LogPosition.y) - _MessageHeight * (_VisibleMessages+2.5f) -_ScrollbarSize - 10;
					GUI.Label(new Rect(Screen.width 	* _DebugConfig.LogPosition.x + 10, yPos, Screen.width * _DebugConfig.LogWidth - 20 - 15 , _MessageHeight), filter.name + ": " + _MessageList[i]._Text, _MessageStyle);
					_VisibleMessages++;
				}

				// Caps the overlay at `LogVisibleMessageLimit` rows.
				if (_VisibleMessages >= _DebugConfig.LogVisibleMessageLimit && !IsVisible)
				{
					break;
				}			
			}
		}

		/// <summary>
		/// Walks backward so that `RemoveAt` never shifts an entry not yet visited. An unlogged
		/// message is removed one frame after its time goes negative; logged ones stay and keep
		/// counting down.
		/// </summary>
		private void RemoveOldMessages()
		{
			for (int i=_MessageList.Count-1; i >= 0; i--)
			{
				if (_MessageList[i]._TimeLeft < 0 && !_MessageList[i]._Logged)
				{
					_MessageList.RemoveAt(i);
					continue;
				}

				_MessageList[i]._TimeLeft -= RealTime.PauseIndependentDeltaTime;
			}
		}

		private void OnSwitchButton()
		{
			_LogOptions._UnityLogActive = !_LogOptions._UnityLogActive;
		}

		private void OnClearButton()
		{
			// Empties both lists, whichever one is currently shown.
			_MessageList.Clear();
			_UnityMessageList.Clear();
		}
		
		/// <summary>
		/// `name` is the checkbox label; an unknown label reads as unchecked.
		/// </summary>
		private bool GetCheckboxValue(string name)
		{
			Filter filter = GetFilter(name.GetHashCode());
			return filter != null ? filter.visible : false;
		}

		/// <summary>
		/// Switching any filter on clears the red "hidden message" warning on the toolbar buttons.
		/// </summary>
		private void SetCheckboxValue(string name, bool value)
		{
			Filter filter = GetFilter(name.GetHashCode());
			if (filter != null)
			{
				filter.visible = value;
			}
			
			if (value)
			{
				_NewMessageWarning = false;
			}
		}
		
		private void SetLogVisible(string name, bool value)
		{
			_LogOptions._IsLogVisible = value;
		}
		
		private void SetLogOverlay(string name, bool value)
		{
			_LogOptions._DisplayOverlayLog = value;
		}
	
		/// <summary>
		/// Linear search that returns the first filter with a matching hash, or null when there is
		/// none.
		/// </summary>
		private Filter GetFilter(int hashCode)
		{
			for (int i=0; i < _LogOptions.FilterList.Count; i++)
			{
				if (hashCode == _LogOptions.FilterList[i].code)
				{
					return _LogOptions.FilterList[i];
				}
			}
			return null;
		}
	
		/// <summary>
		/// `LogType.Log` maps to filter index 0, Warning to "Warning", and every other type (Error,
		/// Assert, Exception) to "Error". If the target filter is missing, the message is dropped.
		/// </summary>
		protected void OnUnityLog(string text, string stackTrace, LogType type)
		{
			Filter filter = null;
			Color color= _DebugConfig.LogMessageColor;

			if (type == LogType.Log)
			{
				filter = _LogOptions.FilterList[0];
			}
			else if (type == LogType.Warning)
			{
				filter = GetFilter("Warning".GetHashCode());
				color = Color.yellow;
			}
			else
			{
				filter = GetFilter("Error".GetHashCode());
				color = Color.red;
			}
			
			if (filter == null)
				return;

				
			_NewMessageUnity = true;
			if (!filter.visible)
			{
				_NewMessageWarning = true;
			}
			
			// remove \n from text
			text = text.Replace('\n', ' ');
	
			string message = "<color=#" + ColorUtility.ToHtmlStringRGBA(color) + ">" + text + "</color>";
			Message newMesssage = new Message(message, stackTrace, _DebugConfig.LogMessageLifetime, filter.code);
			_UnityMessageList.Insert(0, newMesssage);
		
			// Once past `LogMessageLimit`, `RemoveLast` is called. Without AutoScroll the scroll
			// position moves up one line, so the rows in view stay where they were.
			if (_UnityMessageList.Count > _DebugConfig.LogMessageLimit)
			{
				_UnityMessageList.RemoveLast();

				if (!_AutoScroll)
					_ScrollPositionUnity.y -= _MessageHeight;                 
			}
		}

		/// <summary>
		/// An empty filter name uses filter index 0. An unknown name creates a visible filter and
		/// adds a checkbox for it to the cached "Log" menu group.
		/// </summary>
		protected void PrintInternal(string text, bool logMessage, float lifetime, Color color, string filterName)
		{
			Filter filter = null;

			if (string.IsNullOrEmpty(filterName))
			{
				filter = _LogOptions.FilterList[0];
			}
			else
			{
				filter = GetFilter(filterName.GetHashCode());
			}
			
			// add a filter for eventual future (or past) Log.Print calls with this filter name
			if (filter == null)
			{
				filter = new Filter(filterName);
				_LogOptions.FilterList.Add(filter);

				// find the LogGroup, otherwise add the newly created filter to the menu
				if (_DebugMenuGroup == null)
				{
					_DebugMenuGroup = DebugMenu.Get().FindGroup("Log");
				}

				if (_DebugMenuGroup != null)
				{
					_DebugMenuGroup.AddCheckbox(filterName, GetCheckboxValue, SetCheckboxValue);
				}
			}
			
			_NewMessage = true;
			if (!filter.visible)
			{
				_NewMessageWarning = true;
			}
			
			// Each line becomes its own message inserted at index 0, so "a\nb" gives [b, a].
			// `DrawLog` then shows a above b, and the overlay draws b lowest.
			string[] lines = text.Split('\n');
			for (int i=0; i < lines.Length; ++i)
			{
				string message = "<color=#" + ColorUtility.ToHtmlStringRGBA(color) + ">" + lines[i] + "</color>";
				Message newMesssage = new Message(message, lifetime, filter.code, logMessage);
				_MessageList.Insert(0, newMesssage);
			
				// The trim and scroll adjustment run per inserted line, so a multi-line print can
				// shift the scroll several lines at once.
				if (_MessageList.Count > _DebugConfig.LogMessageLimit)
				{
					_MessageList.RemoveLast();

					 if (!_AutoScroll)
						 _ScrollPosition.y -= _MessageHeight;                 
				}
			}
		}

		public static void PrintOneFrame(string message) {}
		public static void PrintOneFrame(string message, Color color) {}
		public static void PrintOneFrame(string message, string filter) {}
		public static void PrintOneFrame(string message, Color color, string filter) {}

		public static void Print(string message) {}
		public static void Print(string message, Color color) {}
		public static void Print(string message, string filter) {}
		public static void Print(string message, Color color, string filter) {}

		public static void PrintAndLog(string message) {}
		public static void PrintAndLog(string message, Color color) {}
		public static void PrintAndLog(string message, string filter) {}
		public static void PrintAndLog(string message, Color color, string filter) {}

		public static void PrintAndLogWarning(string message) {}
		public static void PrintAndLogWarning(string message, string filter) {}
		
		public static void PrintAndLogError(string message) {}
		public static void PrintAndLogError(string message, string filter) {}

		public static bool Assert(object condition, string message) { return false; }

		public static void LogMessage(string message) {}
		public static void LogMessage(string message, Color color) {}
		public static void LogMessage(string message, string filter) {}
		public static void LogMessage(string message, Color color, string filter) {}

		public static void LogWarning(string message) {}
		public static void LogWarning(string message, string filter) {}
		
		public static void LogError(string message) {}
		public static void LogError(string message, string filter) {}
		
		/// <summary>
		/// Returns null until an instance has run `Awake`.
		/// </summary>
		public static Log Get() {return _Instance;}

		/// <summary>
		/// Either the asset's "Keep Log Visible" flag or the global debug visibility shows the full
		/// log.
		/// </summary>
		bool IsVisible { get { return _LogOptions._IsLogVisible || DebugManager.Visible; } }

		protected const string TAG = "Log: ";
		protected static Log _Instance;
		
		/// <summary>
		/// Assigned in the Inspector; filters and flags in this asset are changed at runtime by the
		/// menu callbacks and `PrintInternal`.
		/// </summary>
		[UnityEngine.SerializeField]
		private LogOptions _LogOptions;
		
		private DebugConfig _DebugConfig;
		
		/// <summary>
		/// Scaled for screen density in `Start` through `DebugManager.AdjustToDPISqr`.
		/// </summary>
		private float _ScrollbarSize = 16;
		
		private Vector2 _ScrollPosition = Vector2.zero;
		private Vector2 _ScrollPositionUnity = Vector2.zero;
		
		private GUIStyle _VerticalScrollStyle = null;
		private GUIStyle _HorizontalScrollStyle = null;
		private bool _AutoScroll = true;
		
		private GUIStyle _ToggleStyle;
		private GUIStyle _ButtonStyle;
		
		private GUIStyle _MessageStyle = null;
		private float _MessageHeight = 0;		

		private int _FpsFrames = 0;
		private int _FpsFramesAvg = 0;
		private float _FpsTime = 0;
		private float _FpsTimeAvg = 0;
		private float _Fps = 0;
		private float _FpsAvg = 0;

		private int _VisibleMessages = 0;
		/// <summary>
		/// Set when a message arrives on a hidden filter; cleared when any filter checkbox is
		/// switched on.
		/// </summary>
		private bool _NewMessageWarning;
		private bool _NewMessageUnity;
		private bool _NewMessage;

		protected Message _ActiveDetailedMessage = null;
		protected List<Message> _MessageList;
		protected List<Message> _UnityMessageList;

		protected DebugMenuGroup _DebugMenuGroup = null;
	}
}
