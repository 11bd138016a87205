/*
 * Drives a single loading screen whose fade and progress display are Animator parameters. The
 * first instance to wake becomes the static instance, and its per-opening state lives in a static
 * OpenedScreenData. Because that data is static, it outlives the screen object: if a new instance
 * starts while the data is still set, it reopens itself and restores the faded-in state. Each
 * frame, Update advances a looping animation value and copies the loading progress into the
 * Animator. Closing only starts the fade-out; the base close and the clearing of the shared data
 * happen in Animator_FinishCloseScreen.
 */
namespace Our.UI
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	[RequireComponent( typeof( NewRequiredComponentsWithID ) )]
	public class LoadingScreen : BaseUnityUIScreen
	{
		#region Public methods.

		public static LoadingScreen Get()
		{
			return _Instance;
		}
		

		/// <summary>
		/// Clearing the shared data here means the next OnBecameVisible takes the fresh fade-in
		/// branch instead of the restore branch.
		/// </summary>
		public void Animator_FinishCloseScreen()
		{
			_OpenedScreenData = null;
			base.CloseScreen();
		}


		public void Animator_FadedIn()
		{
			IsFadedIn = true;
		}


		/// <summary>
		/// Only triggers the fade-out; the base close runs later, from Animator_FinishCloseScreen.
		/// </summary>
		public void CloseScreen()
		{
			_AnimatorController._FadeOut.SetTrigger();
		}


		/// <summary>
		/// Needs the shared data to exist, so call this after the screen has become visible.
		/// </summary>
		public void SetAsyncOperationForProgress( AsyncOperation progressOperation )
		{
			_OpenedScreenData._AsyncOperationForProgress = progressOperation;
			UpdateProgressValues();
		}

		#endregion

		#region Nested classes

		[Serializable]
		private class AnimatorController : GUIAnimatorControllerBase
		{
			public GUIAnimatorTriggerProperty _SetFadedIn = new GUIAnimatorTriggerProperty( "SetFadedIn" );
			public GUIAnimatorTriggerProperty _FadeIn = new GUIAnimatorTriggerProperty( "FadeIn" );
			public GUIAnimatorTriggerProperty _FadeOut = new GUIAnimatorTriggerProperty( "FadeOut" );
			public GUIAnimatorFloatProperty _AnimProgress = new GUIAnimatorFloatProperty( "anim_progress" );
			public GUIAnimatorFloatProperty _LoadingProgress = new GUIAnimatorFloatProperty( "loading_progress" );

			protected override void RegisterProperties()
			{
				AddProperty( _SetFadedIn );
				AddProperty( _FadeIn );
				AddProperty( _FadeOut );
				AddProperty( _AnimProgress );
				AddProperty( _LoadingProgress );
			}
		}


		private class OpenedScreenData
		{
			public float _AnimProgress;
			public float _LoadingProgress;
			public AsyncOperation _AsyncOperationForProgress;
			public int _FrameDelay;
		}

		#endregion


		#region Private methods.
		/// <summary>
		/// A duplicate instance logs and returns before the animator and base setup, so it stays
		/// uninitialised.
		/// </summary>
		protected override void Awake()
		{
			if ( _Instance == null )
				_Instance = this;
			else
			{
				Debug.LogError( TAG + "Instance already exists on GameObject: " + this.gameObject.name );
				return;
			}

			UpdateComponentsWithID();

			_AnimatorController.Initialize( _Animator );

			base.Awake();
		}


		protected void Start()
		{
			// Data left by an earlier instance means a load is still in progress, so this instance
			// reopens itself.
			if ( _OpenedScreenData != null )
			{
				OpenScreen();
			}
		}


		protected void Update()
		{
			//A delay can be necessary if loading a new scene aync, because it can cause unnessesary frame skips while the loading picture in the loading screen can be displayed.
			if ( _OpenedScreenData._FrameDelay > 0 )
				_OpenedScreenData._FrameDelay--;
			else
			{
				// Unscaled time keeps the animation moving while the time scale is 0. The value
				// wraps within 0..1: at speed 1, 0.95 plus a 0.1 s frame gives 1.05, which becomes
				// 0.05.
				_OpenedScreenData._AnimProgress += Time.unscaledDeltaTime * _AnimProgressSpeed;
				if ( _OpenedScreenData._AnimProgress > 1 )
					_OpenedScreenData._AnimProgress -= 1;
			}

			UpdateProgressValues();
		}


		protected void UpdateProgressValues()
		{
			// With no operation set, the last loading progress value is kept.
			if ( _OpenedScreenData._AsyncOperationForProgress != null )
			{
				_OpenedScreenData._LoadingProgress = _OpenedScreenData._AsyncOperationForProgress.progress;
			}

			_AnimatorController._AnimProgress.SetValue( _OpenedScreenData._AnimProgress );
			_AnimatorController._LoadingProgress.SetValue( _OpenedScreenData._LoadingProgress );
		}


		protected override void OnBecameVisible()
		{
			// Only the first showing fades in; later showings jump straight to faded in.
			if ( _OpenedScreenData == null )
			{
				_OpenedScreenData = new OpenedScreenData();

				IsFadedIn = false;
				_AnimatorController._FadeIn.SetTrigger();
			}
			else
			{
				//Restore state after pause, screen resize, etc.
				_OpenedScreenData._FrameDelay = _FrameDelayOnNewScene;

				IsFadedIn = true;
				UpdateProgressValues();

				_AnimatorController._SetFadedIn.SetTrigger();

				//Restart animator to unfreeze some components.
				_Animator.Update( _AnimatorUpdateAfterRestore );
			}
		}


		private void UpdateComponentsWithID()
		{
			_Animator = NewComponentsWithID.GetRegisteredComponent<Animator>( _AnimatorComponentID );
		}
		#endregion

		#region Properties

		public bool IsFadedIn { get; private set; }

		protected override bool CloseWhenUnloaded { get { return false; } }

		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if ( _NewComponentsWithID == null )
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				
				return _NewComponentsWithID;
			}
		}
		#endregion

		private const string TAG = "LoadingScreen: ";
		/// <summary>
		/// Seconds of Animator time advanced after a restore.
		/// </summary>
		private const float _AnimatorUpdateAfterRestore = 10f;

		[SerializeField] [RequiredComponentIDAttribute(typeof(Animator), true)] private string _AnimatorComponentID = "animator";
		[SerializeField] private AnimatorController _AnimatorController = new AnimatorController();
		/// <summary>
		/// Frames for which the animation value stays frozen after a restore.
		/// </summary>
		[SerializeField] private int _FrameDelayOnNewScene = 2;
		[SerializeField] private float _AnimProgressSpeed = 1;

		private static LoadingScreen _Instance;
		/// <summary>
		/// Static so the opening state survives moving from one instance to another.
		/// </summary>
		private static OpenedScreenData _OpenedScreenData;

		private Animator _Animator;
		private NewRequiredComponentsWithID _NewComponentsWithID;
	}
}
