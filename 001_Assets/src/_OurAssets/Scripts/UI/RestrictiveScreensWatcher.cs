/*
 * Counts how many screens marked with IRestrictiveScreen are open. It listens to the static open
 * and close events on ScreenBase from Start until OnDestroy. After each restrictive open or close
 * it calls _OnStateChanged with whether any such screen is still open. Get returns the first
 * instance that woke.
 */
using UnityEngine;

namespace Our.UI
{
	public class RestrictiveScreensWatcher : MonoBehaviour 
	{
		public delegate void OnStateChangedDelegate(bool isRestrictiveScreenOpened);
	
		private const string TAG = "RestrictiveScreensWatcher: ";
		
		private static RestrictiveScreensWatcher _Instance = null;
		
		/// <summary>
		/// Fires on every restrictive open or close, even when the answer stays the same: going
		/// from 1 to 2 open screens still reports true.
		/// </summary>
		public OnStateChangedDelegate _OnStateChanged;

		public bool IsRestrictiveScreenOpened
		{
			get { return NumRestrictiveScreens > 0; }
		}

		public int NumRestrictiveScreens
		{
			get; private set;
		}

		public static RestrictiveScreensWatcher Get()
		{
			return _Instance;
		}
		
		//-----------------------------------------------------------------------------
		protected void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				// A duplicate is not registered. Its Start still subscribes, so it keeps its own
				// count.
				return;
			}
		}
		
		//-----------------------------------------------------------------------------
		protected void Start()
		{
			// Screens opened before this subscription are not counted, and closing them later is
			// absorbed by the zero clamp.
			ScreenBase._OnAnyScreenOpened += OnAnyScreenOpened;
			ScreenBase._OnAnyScreenClosed += OnAnyScreenClosed;
		}

		//-----------------------------------------------------------------------------
		protected void OnDestroy()
		{
			ScreenBase._OnAnyScreenOpened -= OnAnyScreenOpened;
			ScreenBase._OnAnyScreenClosed -= OnAnyScreenClosed;
		}

		//-----------------------------------------------------------------------------
		private bool IsRestrictingScreen(ScreenBase screen)
		{
			// Marker interface is enough for now:
			return (screen is IRestrictiveScreen);
		}
		
		//-----------------------------------------------------------------------------
		private void OnAnyScreenOpened(ScreenBase screen)
		{
			if (IsRestrictingScreen(screen))
			{
				ChangeNumRestrictiveScreens(+1);
				if (_OnStateChanged != null) _OnStateChanged(IsRestrictiveScreenOpened);
			}
		}

		//-----------------------------------------------------------------------------
		private void OnAnyScreenClosed(ScreenBase screen)
		{
			if (IsRestrictingScreen(screen))
			{
				// The counter is clamped at zero, so a close at count 0 leaves it at 0 and still
				// reports false.
				ChangeNumRestrictiveScreens(-1);
				if (_OnStateChanged != null) _OnStateChanged(IsRestrictiveScreenOpened);
			}
		}

		//-----------------------------------------------------------------------------
		private void ChangeNumRestrictiveScreens(int delta)
		{
			// Don't allow the counter go below zero:
			// It may happen only if those screens are activated before watcher itself wakes up.
			NumRestrictiveScreens = Mathf.Max(NumRestrictiveScreens + delta, 0);
		}
	} // class RestrictiveScreensWatcher
} // namespace Our.UI
