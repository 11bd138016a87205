/*
 * Singleton root of the screen hierarchy, with a two-phase startup. In Awake it activates every
 * child screen, expanding or recursing into ScreenSets, so each screen's Awake runs and finds this
 * root. In UIRoot_Start, which UIRootStart broadcasts, it opens screens flagged to open
 * immediately, deactivates those still closed, and moves to Initialized. After that, each screen
 * state change recomputes which screen the event blocker treats as blocking.
 */
using System;
using UnityEngine;

namespace Our.UI
{
	[RequireComponent(typeof(UIRootStart))]
	public class UIRoot : MonoBehaviour
	{
#region DATA TYPES

		/// <summary>
		/// Moves forward in declaration order: PreparingScreens is set in Awake,
		/// FinishingPreparingScreens and Initialized in UIRoot_Start, and Destroyed in OnDestroy.
		/// </summary>
		public enum State
		{
			Begin,
			PreparingScreens,
			FinishingPreparingScreens,
			Initialized,
			Destroyed
		}
#endregion

		private const string TAG = "UIRoot: ";

		/// <summary>
		/// Assigned by the first UIRoot to run Awake; a later instance logs an error and stays in
		/// Begin.
		/// </summary>
		private static UIRoot _Instance;

		/// <summary>
		/// There has to be one instance object. Otherwise nothing will block events.
		/// </summary>
		[Tooltip("Object which blocks events on whole screen.")]
		[SerializeField]
		private BaseEventScreenBlocker _EventScreenBlocker;

		private Transform _Transform;
		private State _CurrentState = State.Begin;

		protected bool _AllowEventScreenBlocker = true;

		[Tooltip("Speed of screen transition.")]
		[SerializeField]
		private float _ScreenTransitionSpeed = 5.0f;

		
		/// <summary>
		/// The setter recomputes the blocker immediately, so toggling this takes effect at once.
		/// </summary>
		public bool AllowEventScreenBlocker								{ get { return _AllowEventScreenBlocker; } set { _AllowEventScreenBlocker = value; CheckEventBlocks(); } }
		public float ScreenTransitionSpeed								{ get { return (_ScreenTransitionSpeed); } }
		// this is set only in Awake, Start and OnDestory
		public State CurrentState										{ get { return (_CurrentState); } private set { _CurrentState = value; } }


		public static UIRoot Get()
		{
			return _Instance;
		}


#region OPENING / CLOSING / TOGGLE SCREENS

		/// <summary>
		/// Passing a null object only logs. An object without a ScreenBase is just activated, with
		/// no state tracking.
		/// </summary>
		public static void OpenScreen(GameObject gameObject)
		{
			if (gameObject == null)
			{
				Debug.LogError(TAG + "Cannot open empty screen!", gameObject);
				return;
			}

			var screen = gameObject.GetComponent<ScreenBase>();
			if (screen == null)
			{
				Debug.LogError(TAG + "Game object {0} doesn't contain screen component!".Format_(gameObject.name), gameObject);
				gameObject.SetActive(true);
				return;
			}

			screen.OpenScreen();
		}

		public static void CloseScreen(GameObject gameObject)
		{
			if (gameObject == null)
			{
				Debug.LogError(TAG + "Cannot close empty screen!", gameObject);
				return;
			}

			var screen = gameObject.GetComponent<ScreenBase>();
			if (screen == null)
			{
				Debug.LogError(TAG + "Game object {0} doesn't contain screen component!".Format_(gameObject.name), gameObject);
				gameObject.SetActive(false);
				return;
			}

			screen.CloseScreen();
		}


		public void OpenScreen(ScreenBase screen)
		{
			screen.OpenScreen();
		}


		public void CloseScreen(ScreenBase screen)
		{
			screen.CloseScreen();
		}


		public void OnScreenStateChanged()
		{
			CheckEventBlocks();
		}

#endregion


		public Rect GetCanvasRect()
		{
			return ((RectTransform)transform).rect;
		}


#region Unity callbacks

		private void Awake()
		{
			Debug.Log(TAG + gameObject.name);

			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError("UIRoot: Instance already exists on: " + gameObject.name);
				// A duplicate stops here, so it never prepares screens and keeps state Begin.
				return;
			}

			//this class needs to have Start called, so we can send and receive messages 
			gameObject.GetOrAddComponent<UIRootStart>();

			_Transform = gameObject.transform;

			if (_EventScreenBlocker == null)
			{
				Debug.LogWarning(TAG + "There is no screen event blocker object!", gameObject);
			}
			else
			if (_EventScreenBlocker.transform.parent != _Transform)
			{
				Debug.LogWarning(TAG + "Event screen blocker is not parent of UIRoot!", gameObject);
			}

			if (Application.isPlaying)
			{
				CurrentState = State.PreparingScreens;
				BeginScreenPreparations(_Transform);
			}
		}

		/// <summary>
		/// The index is advanced by hand. When ExpandSet returns true the index is not advanced, so
		/// whatever child now sits at index i is examined next; when it returns false the set's own
		/// children are prepared recursively and the loop moves on.
		/// </summary>
		private void BeginScreenPreparations(Transform transformParent)
		{
			for (int i = 0; i < transformParent.childCount; )
			{
				var childTransform = transformParent.GetChild(i);

				BaseEventScreenBlocker eventBlocker = childTransform.GetComponent<BaseEventScreenBlocker>();
				if (eventBlocker != null)
				{
					//we don't want to ever disable event blockers, so we skip them
					++i;
					continue;
				}

				var screenComponent = childTransform.GetComponent<ScreenBase>();
				// A ScreenSet is looked up only when the child has no ScreenBase, so a screen
				// component takes precedence.
				var screenSetComponent = screenComponent != null ? null : childTransform.GetComponent<ScreenSet>();

				// Screen Set / Wrapper
				if (screenSetComponent != null)
				{
					if (!screenSetComponent.ExpandSet(this))
					{
						BeginScreenPreparations(childTransform);
						++i;
					}
				}
				else
				// Screen
				{
					if (screenComponent == null)
					{
						Debug.LogWarning(TAG + "Child game object \"{0}\" is not a GUI screen! (Doesn't contain GUI screen component.".Format_(childTransform.gameObject.name), gameObject);
					}
					else
					if ((screenComponent.enabled == false) || (screenComponent.gameObject.activeSelf == false))
					{
						// Activating the object runs the screen's Awake, which finds this root.
						// Its OnEnable stays quiet because the root is not yet Initialized.
						screenComponent.enabled = true;
						screenComponent.gameObject.SetActive(true);
					}
					++i;
				}
			}
		}


		/// <summary>
		/// Runs while the state is FinishingPreparingScreens, and recurses into ScreenSets but not
		/// into the blocker.
		/// </summary>
		private void EndScreenPreparations(Transform transformParent)
		{
			for (int i = 0; i < transformParent.childCount; ++i)
			{
				var childTransform = transformParent.GetChild(i);
				if (((_EventScreenBlocker == null) || (childTransform.gameObject != _EventScreenBlocker.gameObject)))
				{
					var screenComponent = childTransform.GetComponent<ScreenBase>();
					var screenSetComponent = screenComponent != null ? null : childTransform.GetComponent<ScreenSet>();

					// Screen Set / Wrapper
					if (screenSetComponent != null)
					{
						EndScreenPreparations(childTransform);
					}
					else
					if (screenComponent != null)
					{
						// Check if we should enable it
						if (screenComponent.CurrentScreenState == ScreenState.Closed)
						{
							if (screenComponent.ScreenConfig._EnableScreenImmediately)
							{
								// The state here is neither Begin nor PreparingScreens, so this
								// goes to the state machine. IsGuiInitialized is still false, so
								// the open is requested without an animated transition.
								screenComponent.OpenScreen();
							}
						}

						// Checked again because OpenScreen may have opened the screen or deferred
						// it to its data root.
						if (screenComponent.CurrentScreenState == ScreenState.Closed)
						{
							bool disableScreenObject = true;
							ScreenDataRoot screenDataRoot = screenComponent.GetScreenDataRoot();
							if (screenDataRoot != null)
							{
								// A screen whose data root is waiting to open stays active, so the
								// deferred open can still happen.
								disableScreenObject = !screenDataRoot.IsWaitingToOpen();
							}
							if (disableScreenObject)
							{
								screenComponent.gameObject.SetActive(false);
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// Invoked by name through the BroadcastMessage in UIRootStart.Start.
		/// </summary>
		private void UIRoot_Start()
		{
			if (Application.isPlaying)
			{
				CurrentState = State.FinishingPreparingScreens;
				EndScreenPreparations(_Transform);
				CurrentState = State.Initialized;
				CheckEventBlocks();
			}
		}


		private void OnDestroy()
		{
			CurrentState = State.Destroyed;
		}

#endregion

		
		//
		// Private member methods
		private void CheckEventBlocks()
		{
			if (!_AllowEventScreenBlocker)
			{
				if (_EventScreenBlocker != null)
				{
					_EventScreenBlocker.SetBlockingScreen(null);
				}
				return;
			}

			if (CurrentState == State.Initialized)
			{
				Transform blockingScreen = null;
				CheckEventBlocks(_Transform, out blockingScreen);
				if (_EventScreenBlocker != null)
				{
					_EventScreenBlocker.SetBlockingScreen(blockingScreen);
				}
			}
		}


		/// <summary>
		/// Scans children from last to first and stops at the first screen that is not Closed and
		/// blocks screens below; ScreenSets are searched recursively. Example: children [A, Set{B,
		/// C}, D], with D closed and C opening and blocking, skip D and then return C from the set.
		/// </summary>
		private void CheckEventBlocks(Transform parentTransform, out Transform blockingScreen)
		{
			blockingScreen = null;
			for (int i = parentTransform.childCount - 1; (blockingScreen == null) && (i >= 0); i--)
			{
				var child = parentTransform.GetChild(i);
				if (child != _EventScreenBlocker)
				{
					var screen = child.GetComponent<ScreenBase>();
					if (screen != null)
					{
						if ((screen.CurrentScreenState != ScreenState.Closed) && screen.ScreenConfig._BlocksScreensBellow)
						{
							blockingScreen = child;
						}
					}
					else
					if (child.GetComponent<ScreenSet>() != null)
					{
						CheckEventBlocks(child, out blockingScreen);
					}
				}
			}
		}
	}
}
