/*
 * Tracks Closed, Opening, Opened and Closing for one MonoBehaviour, which Initialize must supply
 * before any other call. Every change goes through SetNewState, which activates or deactivates the
 * game object, drives the ScreenTransitionBase components and fires the delegates. With
 * transitions present, Opened or Closed is reached in OnScreenTransitionFinished once no animation
 * is running; without any, OpenUi and CloseUi step straight through both states.
 */
using UnityEngine;
using ScreenTransitionDirection = Our.ScreenTransitionBase.AnimationDirection;

namespace Our.UI
{
	public class UIVisibilityStateMachine
	{
		private const string TAG = "UIVisibilityStateMachine: ";

		//
		// PUBLIC PROPERTIES
		public ScreenState CurrentState 				{ get; private set; }
		public bool IsVisible 							{ get { return (CurrentState != ScreenState.Closed); } }
		public bool IsFullyOpened 						{ get { return (CurrentState == ScreenState.Opened); } }
		public bool IsOpenedOrOpening 					{ get { return (CurrentState == ScreenState.Opened) || (CurrentState == ScreenState.Opening); } }
		public bool IsClosing							{ get { return (CurrentState == ScreenState.Closing); } }
		/// <summary>
		/// True only when at least one transition component was collected in Initialize.
		/// </summary>
		public bool CanAnimateTransition
		{
			get
			{
				return !ArrayExtensions.IsEmptyOrNull(TransitionAnimations);
			}
		}


		/// <summary>Transition animations to play.</summary>
		private ScreenTransitionBase[] TransitionAnimations { get; set; }

		public UiOpenedDelegate _OnUiOpened;
		public UiOpeningDelegate _OnUiOpening;
		public UiClosingDelegate _OnUiClosing;
		public UiClosedDelegate _OnUiClosed;
		public UiBecameVisible _OnUiBecameVisible;
		public UiBecameInvisible _OnUiBecameInvisible;
		public UiStateChanged _OnUiStateChanged;

		private MonoBehaviour _UiComponent;



		public UIVisibilityStateMachine()
		{

		}

		/// <summary>
		/// Collects the object's transitions unless a ScreenBase disallows them. Each is reset to
		/// its start, played in reverse, disabled, and subscribed to the finish handler.
		/// </summary>
		public void Initialize(MonoBehaviour uiComponent)
		{
			_UiComponent = uiComponent;

			var screenBase = uiComponent as ScreenBase;
			if (screenBase != null && !screenBase.ScreenConfig._AllowScreenTransition)
			{
				TransitionAnimations = null;
			}
			else
			{
				TransitionAnimations = _UiComponent.GetComponents<ScreenTransitionBase>();
			}

			if (!ArrayExtensions.IsEmptyOrNull(TransitionAnimations))
			{
				for (int i = 0; i < TransitionAnimations.Length; i++)
				{
					TransitionAnimations[i].ResetToBeginning();
					TransitionAnimations[i].PlayReverse();
					TransitionAnimations[i].enabled = false;
					TransitionAnimations[i]._OnFinished += OnScreenTransitionFinished;
				}
			}
		}

		public void DisableIfClosed()
		{
			if (!IsVisible)
			{
				_UiComponent.enabled = false;
				_UiComponent.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Returns false when already Opened or Opening. Reaches Opened immediately only when there
		/// are no transitions; otherwise the state stays Opening until the finish callback.
		/// </summary>
		public bool OpenUi(bool shouldAnimateTransition)
		{
			shouldAnimateTransition = shouldAnimateTransition && CanAnimateTransition;

			if ((CurrentState != ScreenState.Opened) && (CurrentState != ScreenState.Opening))
			{
				SetNewState(ScreenState.Opening, shouldAnimateTransition);

				// We won't play opening animation!
				if (!shouldAnimateTransition && (ArrayExtensions.IsEmptyOrNull(TransitionAnimations)))
				{
					SetNewState(ScreenState.Opened, shouldAnimateTransition);
				}

				return true;
			}

			return false;
		}


		public void OpenUi()
		{
			OpenUi(true);
		}


		public bool CloseUi(bool shouldAnimateTransition)
		{
			shouldAnimateTransition = shouldAnimateTransition && CanAnimateTransition;

			if ((CurrentState != ScreenState.Closed) && (CurrentState != ScreenState.Closing))
			{
				SetNewState(ScreenState.Closing, shouldAnimateTransition);

				// We won't play closing animation!
				if (!shouldAnimateTransition && (ArrayExtensions.IsEmptyOrNull(TransitionAnimations)))
				{
					SetNewState(ScreenState.Closed, shouldAnimateTransition);
				}

				return true;
			}

			return false;
		}


		public void CloseUi()
		{
			CloseUi(true);
		}

		
		/// <summary>
		/// Steps through Closing first, so SetNewState's order checks pass and the closing
		/// callbacks still fire, all without animation.
		/// </summary>
		public void ForceImmediateClose()
		{
			if (CurrentState != ScreenState.Closed)
			{
				if (CurrentState != ScreenState.Closing)
				{
					SetNewState(ScreenState.Closing, false);
				}
				SetNewState(ScreenState.Closed, false);
			}
		}


		/// <summary>
		/// Order of work: check the previous state (a mismatch is only logged), store the new
		/// state, update activation and animations, fire that state's delegate, then the visibility
		/// delegates, then _OnUiStateChanged.
		/// </summary>
		private void SetNewState(ScreenState newState, bool canAnimateTransition)
		{
			canAnimateTransition = canAnimateTransition && CanAnimateTransition;
			bool visibleBefore = IsVisible;

			switch (newState)
			{
				case ScreenState.Closed:
					if (CurrentState != ScreenState.Closing)
					{
						Debug.LogError(TAG + "UI is closed in unexpected state: {0}!".Format_(CurrentState), _UiComponent.gameObject);
					}
					CurrentState = newState;
					// The object is deactivated after the state becomes Closed, so
					// ScreenBase.OnDisable sees Closed and does not warn.
					_UiComponent.gameObject.SetActive(false);
					if (_OnUiClosed != null)
						_OnUiClosed();
					break;

				case ScreenState.Opened:
					if (CurrentState != ScreenState.Opening)
					{
						Debug.LogError(TAG + "UI is opened in unexpected state: {0}!".Format_(CurrentState), _UiComponent.gameObject);
					}
					CurrentState = newState;
					if (_OnUiOpened != null)
						_OnUiOpened();
					break;

				case ScreenState.Closing:
					if ((CurrentState != ScreenState.Opened) && (CurrentState != ScreenState.Opening))
					{
						Debug.LogError(TAG + "UI started closing in unexpected state: {0}!".Format_(CurrentState), _UiComponent.gameObject);
					}
					CurrentState = newState;
					if (canAnimateTransition)
					{
						FadeOut();
					}
					else if (TransitionAnimations != null)
					{
						for (int i = 0; i < TransitionAnimations.Length; i++)
						{
							TransitionAnimations[i].ResetToBeginning();
							TransitionAnimations[i].PlayReverse();
						}
					}
					if (_OnUiClosing != null)
						_OnUiClosing();
					break;

				case ScreenState.Opening:
					if ((CurrentState != ScreenState.Closed) && (CurrentState != ScreenState.Closing))
					{
						Debug.LogError(TAG + "UI started opening in unexpected state: {0}!".Format_(CurrentState), _UiComponent.gameObject);
					}
					CurrentState = newState;
					// The state is already Opening when the object activates, which keeps
					// ScreenBase.OnEnable from warning.
					_UiComponent.enabled = true;
					_UiComponent.gameObject.SetActive(true);
					if (canAnimateTransition)
					{
						FadeIn();
					}
					else if (TransitionAnimations != null)
					{
						for (int i = 0; i < TransitionAnimations.Length; i++)
						{
							TransitionAnimations[i].ResetToEnd();
							TransitionAnimations[i].PlayForward();
						}
					}
					if (_OnUiOpening != null)
						_OnUiOpening();
					break;

				default:
					Debug.LogError(TAG + "Unknown new UI state: {0}!".Format_(newState));
					break;
			}

			// did we go from invisible to visible or vice versa?
			if(IsVisible != visibleBefore)
			{
				if(IsVisible)
				{
					if(_OnUiBecameVisible != null)
					{
						_OnUiBecameVisible();
					}
				}
				else
				{
					if(_OnUiBecameInvisible != null)
					{
						_OnUiBecameInvisible();
					}
				}
			}
			
			//trigger delegate called on any state change
			if (_OnUiStateChanged != null)
				_OnUiStateChanged();
		}


		private void FadeIn()
		{
			for (int i = 0; i < TransitionAnimations.Length; i++)
			{
				TransitionAnimations[i].PlayForward();
			}
		}


		private void FadeOut()
		{
			for (int i = 0; i < TransitionAnimations.Length; i++)
			{
				TransitionAnimations[i].PlayReverse();
			}
		}


		/// <summary>
		/// Runs once per finished animation but acts only when none are still running, and the
		/// direction of the first animation decides the outcome. Example: with two transitions
		/// playing forward, the first finishing does nothing; the second finishing moves the state
		/// to Opened.
		/// </summary>
		private void OnScreenTransitionFinished()
		{
			bool allScreenTransitionFinished = true;
			for (int i = 0; i < TransitionAnimations.Length; i++)
			{
				if (TransitionAnimations[i].IsAnimationRunning)
				{
					allScreenTransitionFinished = false;
				}
			}
			if (allScreenTransitionFinished)
			{
				if (TransitionAnimations[0].Direction == ScreenTransitionDirection.Forward)
				{
					SetNewState(ScreenState.Opened, CanAnimateTransition);
				}
				else
				{
					SetNewState(ScreenState.Closed, CanAnimateTransition);
				}
			}
		}
	}
}
