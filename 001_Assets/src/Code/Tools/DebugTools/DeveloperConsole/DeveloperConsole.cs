/*
 * Keeps recent log messages in a capped LogBuffer and, on each OnGUI pass while the console is set
 * visible, draws the newest ones as labels.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On-screen console of the messages sent through the game's <see cref="Debug"/> wrapper; drawn while Debug.developerConsoleVisible.
/// </summary>
public class DeveloperConsole : MonoBehaviour
{
	const string TAG = "DeveloperConsole: ";

	public class LogBuffer
	{
		public struct Entry
		{
			public string _Message;
			public string _StackTrace;
			public LogType _Type;
		}

		public int _MaxEntries = 100;

		public readonly List<Entry> _Entries = new List<Entry>();

		public void HandleLog(string message, string stackTrace, LogType type)
		{
			_Entries.Add(new Entry { _Message = message, _StackTrace = stackTrace, _Type = type });
			// Drops the oldest entry once the cap is passed, so at most _MaxEntries remain; with
			// the default cap, the 101st message removes the first.
			if (_Entries.Count > _MaxEntries)
			{
				_Entries.RemoveAt(0);
			}
		}
	}

	public static DeveloperConsole instance { get; private set; }

	public LogBuffer logBuffer = new LogBuffer();

	[SerializeField] private int _VisibleLines = 20;
	[SerializeField] private float _LineHeight = 20.0f;

	protected void Awake()
	{
		instance = this;
	}

	protected void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	protected void OnGUI()
	{
		if (!Debug.developerConsoleVisible)
		{
			return;
		}

		// Example: 35 entries and 20 visible lines give first = 15, so entries 15 to 34 are drawn
		// from y 10 down to y 390, 20 per line.
		int first = Mathf.Max(0, logBuffer._Entries.Count - _VisibleLines);
		for (int i = first; i < logBuffer._Entries.Count; ++i)
		{
			LogBuffer.Entry entry = logBuffer._Entries[i];
			GUI.Label(new Rect(10, 10 + (i - first) * _LineHeight, Screen.width - 20, _LineHeight), entry._Type + ": " + entry._Message);
		}
	}
}
