using UnityEngine;

namespace Our
{
	/// <summary> 
	/// Base class for tutorial UI animations. Contains animation delay, duration and curve.
	/// </summary>
	public class TutorialUITransitionsBase : MonoBehaviour
	{
		private const string TAG = "TutorialUITransitionsBase: ";	// Tag for logging in console.

		[SerializeField]
		protected float				_Delay					= 0.0f;
		[SerializeField]
		protected float				_Duration				= 1.0f;
		[SerializeField]
		protected bool				_AutoDisableWhenFinished= true;
		protected float				_NormalizedPosition;
		protected float				_TransitionDuration;
		protected bool				_TransitionFinished;
		[SerializeField]
		protected AnimationCurve	_MoveFunction;

		// Whether transition is entering screen or leaving is
		[SerializeField]
		bool              _InverseTransitionOnSecondRun = true;
		protected bool    _TransitionIn = true;

		public delegate void									OnTransitionInFinishedDelegate(TutorialUITransitionsBase transition);
		public OnTransitionInFinishedDelegate					OnTransitionFinished = (a) => {};
		public OnTransitionInFinishedDelegate					OnTransitionInFinished = (a) => {};
		public delegate void									OnTransitionOutFinishedDelegate(TutorialUITransitionsBase transition);
		public OnTransitionOutFinishedDelegate					OnTransitionOutFinished = (a) => {};

		/// <summary>
		/// Gets or sets delay of transition in seconds.
		/// </summary>
		public float Delay{ get{ return _Delay; } set{_Delay	= value;} }
		public float Duration{ get{ return _Duration; } set{_Duration	= value;} }
		public bool AutoDisableWhenFinished { get { return _AutoDisableWhenFinished; } }

		//----------------------------------------------
		//		Initialization and de-initialization
		//----------------------------------------------

		// Applies configured delay to the first transition
		void Start()
		{
			// The negative start time acts as the delay countdown. With a delay of 0.5 s, the
			// position stays at 0 for the first 0.5 s of unscaled time.
			_TransitionDuration = -_Delay;
		}

		// Sets default state
		protected virtual void OnEnable()
		{
			// StartTransition restarts only when the previous run has finished. On the first
			// enable it returns false and leaves the delay to Start. On a re-enable after an
			// auto-disable, it begins the next run.
			StartTransition();
			UpdateTransition();
		}

		protected virtual void OnDisable()
		{
		}

		//----------------------------------------------
		//		Interface
		//----------------------------------------------

		// Updates animation performing calculations and updating UI.
		void Update()
		{
			if(_TransitionFinished == false)
			{
				// Move transition
				_TransitionDuration      += Time.unscaledDeltaTime;
				// Clamping makes the normalized position land on exactly 1.0. With a duration of 2
				// and a delay of 0.5, 1.5 s after enable the elapsed time is 1.0 and the position
				// is 0.5. The Max keeps the position at 0 during the delay.
				_TransitionDuration		  = Mathf.Min(_TransitionDuration, _Duration);
				_NormalizedPosition       = Mathf.Max(_TransitionDuration, 0.0f)/_Duration;
				UpdateTransition();

				// Transition end conditions
				if(_NormalizedPosition == 1.0f)
				{
					FinishTransition();
				}
			}
		}

		// Clean-up
		void OnDestroy()
		{
		}

		// Restarts transition from and to initial state
		public virtual void RestartTransition()
		{
			// Forcing the finished flag makes StartTransition reset even mid-run. With inversion
			// on, this also flips the direction.
			_TransitionFinished	= true;
			StartTransition();
		}

		public void GetTransitionState(out bool transitionRunning, out bool transitionInPosition)
		{
			transitionRunning = !_TransitionFinished;
			transitionInPosition = _TransitionIn;
		}

		// Start animation transition
		public bool StartTransition()
		{
			if (_TransitionFinished)
			{
				if (_InverseTransitionOnSecondRun)
				{
					// Every run after the first alternates between in and out.
					_TransitionIn			 = !_TransitionIn;

					_TransitionFinished		 = false;

					_NormalizedPosition		 = 0.0f;
					_TransitionDuration      = -_Delay;
					enabled					 = true;
					return true;
				}
				else
				{
					_TransitionFinished		 = false;

					_NormalizedPosition		 = 0.0f;
					_TransitionDuration		 = -_Delay;
					enabled					 = true;
					return true;
				}
			}
			return false;
		}

		// Updates transition. Override for implementation of other transitions - state changes and animations while transitioning.
		protected virtual void UpdateTransition()
		{
			_MoveFunction.Evaluate(_NormalizedPosition);
		}

		protected virtual void OnTransitionFinishedInternal()
		{
		}

		// Finishes transition.
		void FinishTransition()
		{
			// This is set before the callbacks, so GetTransitionState reports "not running" inside
			// them.
			_TransitionFinished = true;

			// The order is the internal hook, then the direction-specific event, then the general
			// event.
			if(_TransitionIn)
			{
				OnTransitionFinishedInternal();
				OnTransitionInFinished(this);
				OnTransitionFinished(this);
			}
			else
			{
				OnTransitionFinishedInternal();
				OnTransitionOutFinished(this);
				OnTransitionFinished(this);
			}

			// Re-enabling the component later goes through OnEnable, which starts the next run.
			if(_AutoDisableWhenFinished)
				enabled = false;
		}
	}
}
