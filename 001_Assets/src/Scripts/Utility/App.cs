/*
 * Keeps one persistent instance that drives Unity's SceneManager and tracks app state. LoadLevel
 * and StartPreloadedLevel set the changing-scene flag and raise OnBeginLevelLoad, and
 * OnSceneLoaded clears the flag when a single-mode load arrives. PreloadLevel must be called
 * before StartPreloadedLevel. Unity's pause and quit messages set the static IsInBackground and
 * IsShuttingDown flags and raise the background and foreground events.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Quanolix.Utility
{
	/// <summary>
	/// Lives for the whole run: scene changes (single, additive, preloaded) and the application's background/foreground and quit state.
	/// </summary>
	public class App : MonoBehaviour
	{
		private const string TAG = "App: ";

		private static App _Instance;

		[SerializeField]
		private string _MainMenuSceneName = "splash_screen";

		private AsyncOperation _LoadingLevel;
		private AsyncOperation _PreloadedLevel;
		private bool _ChangingScene;
		private float _TimeEnteredBackground;

		public event System.Action OnBeginLevelLoad;
		public event System.Action OnAppEnterBackground;
		public event System.Action<float> OnAppEnterForeground;			// Seconds spent in background.

		public static bool IsShuttingDown { get; private set; }
		public static bool IsInBackground { get; private set; }
		public static string ActiveSceneName { get { return SceneManager.GetActiveScene().name; } }

		public bool isChangingScene { get { return _ChangingScene; } }
		public bool isLoadingScene { get { return _LoadingLevel != null && !_LoadingLevel.isDone; } }
		public AsyncOperation PreloadedLevel { get { return _PreloadedLevel; } }

		// Screen diagonal in inches.
		public float AproximatedScreenSize { get { return Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / GetDisplayDPI(); } }

		public static App Get()
		{
			return _Instance;
		}

		protected void Awake()
		{
			// A second copy destroys its whole GameObject, so the first instance keeps its place
			// and stays the only one subscribed to sceneLoaded.
			if (_Instance != null)
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				Destroy(gameObject);
				return;
			}
			_Instance = this;
			IsShuttingDown = false;
			IsInBackground = false;
			DontDestroyOnLoad(gameObject);
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		protected void OnDestroy()
		{
			// A destroyed duplicate also gets OnDestroy; without this check it would unsubscribe
			// and clear the live instance.
			if (_Instance != this)
				return;
			SceneManager.sceneLoaded -= OnSceneLoaded;
			_Instance = null;
		}

		/// <summary>
		/// Screen.dpi is 0 when Unity can't tell it, so 96 is used instead; for example, 1920x1080
		/// at 96 dpi gives AproximatedScreenSize sqrt(1920² + 1080²) / 96 ≈ 2203 / 96 ≈ 22.9
		/// inches.
		/// </summary>
		public float GetDisplayDPI()
		{
			return Screen.dpi > 0f ? Screen.dpi : 96f;
		}

		public void LoadLevel(string levelName)
		{
			Debug.Log(TAG + "Loading level " + levelName);
			BeginLevelLoad();
			_LoadingLevel = SceneManager.LoadSceneAsync(levelName);
		}

		public void LoadLevelAdditive(string levelName)
		{
			Debug.Log(TAG + "Loading level " + levelName + " additively");
			// Unlike LoadLevel, this skips BeginLevelLoad, so OnBeginLevelLoad is not raised and
			// isChangingScene is left as it was.
			_LoadingLevel = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
		}

		public void LoadMainMenu()
		{
			LoadLevel(_MainMenuSceneName);
		}

		public void RestartLevel()
		{
			LoadLevel(ActiveSceneName);
		}

		public void ReloadCurrentMap()
		{
			RestartLevel();
		}

		// Starts loading the level in the background; it replaces the current one on StartPreloadedLevel.
		public void PreloadLevel(string levelName)
		{
			Debug.Log(TAG + "Preloading level " + levelName);
			// With allowSceneActivation false, Unity holds the load before activation, so the old
			// scene stays and isLoadingScene reports true until StartPreloadedLevel lets the load
			// finish.
			_PreloadedLevel = SceneManager.LoadSceneAsync(levelName);
			if (_PreloadedLevel != null)
				_PreloadedLevel.allowSceneActivation = false;
			_LoadingLevel = _PreloadedLevel;
		}

		public void StartPreloadedLevel()
		{
			if (_PreloadedLevel == null)
			{
				Debug.LogError(TAG + "No level preloaded!");
				return;
			}
			BeginLevelLoad();
			_PreloadedLevel.allowSceneActivation = true;
			_PreloadedLevel = null;
		}

		private void BeginLevelLoad()
		{
			_ChangingScene = true;
			if (OnBeginLevelLoad != null)
				OnBeginLevelLoad();
		}

		private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			// Additive loads also fire sceneLoaded, but they must not clear the flag that a
			// pending single load has set.
			if (mode == LoadSceneMode.Single)
				_ChangingScene = false;
		}

		protected void OnApplicationPause(bool paused)
		{
			// Repeated calls with the same state are ignored, so the background start time is not
			// reset and each event fires once per change.
			if (paused == IsInBackground)
				return;
			IsInBackground = paused;
			if (paused)
			{
				_TimeEnteredBackground = Time.realtimeSinceStartup;
				if (OnAppEnterBackground != null)
					OnAppEnterBackground();
			}
			else if (OnAppEnterForeground != null)
			{
				OnAppEnterForeground(Time.realtimeSinceStartup - _TimeEnteredBackground);
			}
		}

		protected void OnApplicationQuit()
		{
			IsShuttingDown = true;
		}
	}
}
