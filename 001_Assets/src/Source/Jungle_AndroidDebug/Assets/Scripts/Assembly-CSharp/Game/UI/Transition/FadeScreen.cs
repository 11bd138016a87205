/*
 * Drives one screen that covers the view: it fades out, can hold while faded out to run callbacks
 * or load a scene, and then fades back in. The static calls set the direction flags and delegates
 * on the single instance and open the screen. When the screen becomes visible, the transition is
 * snapped to its starting look and a frame delay is armed. Update then steps through a chain of
 * phases each frame. The visuals come from a FadeScreenTransitionBase on the same object, which is
 * fetched in Start, so the fade depends on Start having run.
 */
using System;
using UnityEngine;
using Quanolix.Utility;

namespace Our.UI
{
	/// <summary> 
	/// Screen fading out and in, optionally loading a scene while faded out.
	/// </summary>
	public class FadeScreen : BaseUnityUIScreen
	{
		public class FadeDelegates
		{
			public WhileFadingDelegate		WhileFadingOut;
			public OnFadeFinishedDelegate	OnFadeOut;
			public WhileFadedOutDelegate	WhileFadedOut;
			public WhileFadingDelegate		WhileFadingIn;
			public OnFadeFinishedDelegate	OnFadeIn;
		}
		public delegate void 	OnFadeFinishedDelegate		();
		/// <summary>
		/// Called once per frame while faded out. Returning true removes the delegate, and from the
		/// next frame Update goes on to the loading and scene steps.
		/// </summary>
		public delegate bool	WhileFadedOutDelegate		();				// Continue while fading [true = end callback]
		/// <summary>
		/// Receives the transition's GetFadingProgress. The color transition reports its alpha from
		/// 0 to 1, while the animator transition always reports 0.5.
		/// </summary>
		public delegate void 	WhileFadingDelegate			(float interp);

		private const string TAG = "FadeScreen: ";						// Tag for logging in console.
		private static FadeScreen _Instance = null;

		//----------------------------------------------
		//		Customization
		//----------------------------------------------

		[Tooltip("Whether screen is currently fading out (checked) or fading in (unchecked). If configured in editor, it's state when scene is loaded.")]
		[SerializeField]
		bool	_FadingOut					= false;
		/// <summary>
		/// Copied into _FrameCountdown each time the screen becomes visible. Update spends one
		/// frame per count, so with 4 the fade is triggered on the fifth Update.
		/// </summary>
		[Tooltip("Delay before fading starts to animate. [Frames]")]
		[SerializeField]
		int						_FrameDelay                     = 4;
		[Tooltip("True to start fading in animation after fading out is finished.")]
		[SerializeField]
		bool					_FadeInAfterOut					= true;
		/// <summary>
		/// When true, the preload starts as soon as LoadSceneWhenFadedOut accepts a scene. When
		/// false, it starts only when Update reaches the scene step after the fade out.
		/// </summary>
		[SerializeField]
		bool					_PreloadSceneWhenFading			= true;

		//----------------------------------------------
		//		Banding
		//----------------------------------------------
		FadeDelegates			_FadeDelegates;
		/// <summary>
		/// Invoked with the scene name right after LoadSceneWhenFadedOut accepts a scene.
		/// </summary>
		Action<string>	_OnPrepareSceneToLoad;

		//----------------------------------------------
		//		Internals
		//----------------------------------------------

		FadeScreenTransitionBase	_FadeScreenTransitionBase		= null;
		/// <summary>
		/// Set once FadeOut or FadeIn has been triggered on the transition for the current phase,
		/// so the trigger fires only once. It is cleared when the phase ends and when the screen
		/// becomes visible.
		/// </summary>
		bool						_StartedTransition				= false;
		/// <summary>
		/// Null or empty means no scene is scheduled. Update resets it to null just before
		/// switching levels, so a new scene can be scheduled afterwards.
		/// </summary>
		string						SceneToLoadWhenFadedOut;
		bool						_ShowLoadingScreen;
		int							_FrameCountdown					= 0;

		//----------------------------------------------
		//		Public Setters
		//----------------------------------------------
		public static bool IsFading{get{return _Instance.CurrentScreenState != ScreenState.Closed;}}
		/// <summary>
		/// True while the screen is open with no fade out pending and no transition triggered. This
		/// includes the frame delay of StartFadeIn, which starts from the covered state.
		/// </summary>
		public static bool IsFadedOut{get{return IsFading && _Instance._FadingOut == false && _Instance._StartedTransition == false;}}
		public static FadeDelegates CurrentFadeDelegates {get{return _Instance._FadeDelegates;}}
		public static Action<string> OnPrepareSceneToLoad{get{return _Instance._OnPrepareSceneToLoad;} set{_Instance._OnPrepareSceneToLoad = value;}}

		//----------------------------------------------
		//		Public Interface
		//----------------------------------------------

		// Start fade out
		public static void StartFadeOut(FadeDelegates fadeDelegates, bool showLoadingScreen)
		{
			// A null argument becomes an empty set, so no callbacks run. The three Start methods
			// differ only in the two flags: StartFadeOut covers and stays covered, StartFadeIn
			// uncovers, and StartFade does both.
			_Instance._FadeDelegates = fadeDelegates!=null?fadeDelegates:new FadeDelegates();
			_Instance._FadingOut = true;
			// With this cleared, the screen stays open and covered after the fade out until
			// another call starts a fade in.
			_Instance._FadeInAfterOut = false;
			_Instance._ShowLoadingScreen = showLoadingScreen;
			_Instance.OpenScreen();
		}

		// Start fade in
		public static void StartFadeIn(FadeDelegates fadeDelegates, bool showLoadingScreen)
		{
			_Instance._FadeDelegates = fadeDelegates!=null?fadeDelegates:new FadeDelegates();
			_Instance._FadingOut = false;
			_Instance._FadeInAfterOut = true;
			_Instance._ShowLoadingScreen = showLoadingScreen;
			_Instance.OpenScreen();
		}

		// Start fade transition (full fade animation in both ways)
		public static void StartFade(FadeDelegates fadeDelegates, bool showLoadingScreen)
		{
			_Instance._FadeDelegates = fadeDelegates!=null?fadeDelegates:new FadeDelegates();
			_Instance._FadingOut = true;
			_Instance._FadeInAfterOut = true;
			_Instance._ShowLoadingScreen = showLoadingScreen;
			_Instance.OpenScreen();
		}

		/// <summary>
		/// The overloads show the loading screen by default, and the one with no arguments also
		/// passes no delegates.
		/// </summary>
		public static void StartFade(FadeDelegates fadeDelegates)
		{
			StartFade(fadeDelegates, true);
		}

		public static void StartFade()
		{
			StartFade(null);
		}

		// Sets scene to be loaded when screen is faded out
		public static void LoadSceneWhenFadedOut(string sceneName)
		{
			// A scene is accepted only while the fade out is pending or running, because Update
			// reaches the scene step only after it. A second scene is refused until the first one
			// is loaded, and an empty name is refused too.
			if (_Instance._FadingOut == false)														{Debug.LogError("FadeScreen: Cannot schedule scene load when not fading out!");}
			else if (_Instance.SceneToLoadWhenFadedOut.IsEmptyOrNull() == false)					{Debug.LogError("FadeScreen: Cannot schedule scene load while other scene is already scheduled!");}
			else if (sceneName.IsEmptyOrNull() == true)												{Debug.LogError("FadeScreen: Cannot schedule empty scene load!");}
			else
			{
				_Instance.SceneToLoadWhenFadedOut = sceneName;
				if(_Instance._PreloadSceneWhenFading)
				{
					_Instance.StartLoadingNextScene();
				}
				if(_Instance._OnPrepareSceneToLoad != null)
				{
					_Instance._OnPrepareSceneToLoad(sceneName);
				}
			}
		}

		//----------------------------------------------
		//		Singleton
		//----------------------------------------------
		public static FadeScreen Get()
		{
			return _Instance;
		}

		//----------------------------------------------
		//		Initialization and de-initialization
		//----------------------------------------------
		protected override void OnBecameVisible()
		{
			// A fade out starts from the clear state and a fade in from the covered state, so the
			// transition is set there before the countdown and the started flag are reset for this
			// run.
			if (_FadingOut == false)
				_FadeScreenTransitionBase.SetFadedOut();
			else
				_FadeScreenTransitionBase.SetFadedIn();
			_FrameCountdown = _FrameDelay;
			_StartedTransition = false;
		}

		protected override bool CloseWhenUnloaded{get{return false;}}

		protected void Awake()
		{
			// A second FadeScreen logs an error and returns before base.Awake, so the static
			// interface keeps using the first instance.
			if (_Instance == null)
				_Instance = this;
			else
			{
				Debug.LogError("FadeScreen: Instance already exists on GameObject: "+gameObject.name);
				return;
			}

			base.Awake();
		}

		protected void Start()
		{
			if (Application.isPlaying)
			{
				_FadeScreenTransitionBase = gameObject.GetComponent<FadeScreenTransitionBase>();

				// If either flag was set in the editor, the fade begins as soon as the scene
				// starts.
				if (_FadingOut || _FadeInAfterOut)
					OpenScreen();
			}
		}

		protected void Update()
		{
			// Only the first branch that applies runs each frame, so each phase waits for the ones
			// before it. In order: the frame delay, the fade out, a WhileFadedOut delegate until
			// it returns true, an opening loading screen that is not yet faded in, the switch to a
			// scheduled scene, and only then the fade in.
			if (Application.isPlaying)
			{
				// Delay countdown
				if (_FrameCountdown > 0)
				{
					--_FrameCountdown;
				}
				// Fade out
				else if (_FadingOut)
				{
					// Start fading
					if (_StartedTransition == false)
					{
						_FadeScreenTransitionBase.FadeOut();
						_StartedTransition = true;
					}

					// Callbacks
					if(_FadeDelegates != null && _FadeDelegates.WhileFadingOut != null)
					    _FadeDelegates.WhileFadingOut(_FadeScreenTransitionBase.GetFadingProgress());

					// Detect end animation
					if (_FadeScreenTransitionBase.IsAnimating() == false)
					{
						// Clearing _FadingOut ends this phase, and from the next frame the later
						// branches take over.
						_StartedTransition = false;
						_FadingOut = false;

						//State Logic
						if(_FadeDelegates != null && _FadeDelegates.OnFadeOut != null)
							_FadeDelegates.OnFadeOut();
					}
				}
				// Facing out faded
				else if(_FadeDelegates != null && _FadeDelegates.WhileFadedOut != null)
				{	
					if(_FadeDelegates.WhileFadedOut())
					{
						_FadeDelegates.WhileFadedOut = null;
					}
				}
				// Loading
				else if ((LoadingScreen.Get() != null && LoadingScreen.Get().IsOpenedOrOpening == true && LoadingScreen.Get().IsFadedIn == false))
				{
				}
				// Load scene
				else if (SceneToLoadWhenFadedOut != null)
				{
					if(!_PreloadSceneWhenFading)
						StartLoadingNextScene();

					SceneToLoadWhenFadedOut = null;

					enabled = false; // now we need to change scenes we can't run Update here
					App.Get().StartPreloadedLevel();
				}
				// Fade in
				else if (_FadeInAfterOut)
				{
					// Start fading
					if (_StartedTransition == false)
					{
						_FadeScreenTransitionBase.FadeIn();
						_StartedTransition = true;
						// Any loading screen still open is closed as soon as the fade in is
						// triggered.
						if (LoadingScreen.Get() != null && LoadingScreen.Get().IsOpenedOrOpening == true)
							LoadingScreen.Get().CloseScreen();
					}

					// Callbacks
					if(_FadeDelegates != null && _FadeDelegates.WhileFadingIn != null)
						_FadeDelegates.WhileFadingIn(_FadeScreenTransitionBase.GetFadingProgress());

					//State Logic
					if (_FadeScreenTransitionBase.IsAnimating() == false)
					{
						_StartedTransition = false;
						CloseScreen();

						//State Logic
						if(_FadeDelegates != null && _FadeDelegates.OnFadeIn != null)
							_FadeDelegates.OnFadeIn();
					}
				}
			}
		}

		protected void StartLoadingNextScene()
		{
			// Starts preloading the scheduled scene through App. If a loading screen was requested
			// and exists, it is opened with the preload operation as its progress source. Update
			// later calls StartPreloadedLevel to switch to the scene.
			App.Get().PreloadLevel(SceneToLoadWhenFadedOut);
			if (_ShowLoadingScreen&&LoadingScreen.Get() != null)
			{
				LoadingScreen.Get().OpenScreen();
				LoadingScreen.Get().SetAsyncOperationForProgress(App.Get().PreloadedLevel);
			}
		}
	}
}
