/*
 * Base component for UI screens: it finds its UIRoot and routes every open and close through a
 * UIVisibilityStateMachine that it wires up in Awake. The state machine calls back into private
 * handlers, and each handler runs the overridable hook first and then the matching public
 * delegate. A screen with a child ScreenDataRoot opens only once that data is initialized, or it
 * asks the data root to open it later. While the root is still preparing, OpenScreen only sets
 * _EnableScreenImmediately, and UIRoot acts on that flag when preparation ends. OnEnable and
 * OnDisable warn when the object is toggled outside this path.
 */
using System;
using UnityEngine;
using Quanolix.Utility;

namespace Our.UI
{
	public abstract class ScreenBase : MonoBehaviour
	{
		//
		// DELEGATES
		public delegate void OnAnyScreenOpenedDelegate(ScreenBase screen);
		public delegate void OnAnyScreenClosedDelegate(ScreenBase screen);


		//
		// PUBLIC PROPERTIES
		public UiOpenedDelegate _OnScreenOpened = () => { };
		public UiOpeningDelegate _OnScreenOpening = () => { };
		public UiClosingDelegate _OnScreenClosing = () => { };
		/// <summary>
		/// Runs at most once per subscription: OnScreenBeginClosing clears it before invoking it,
		/// so handlers must be added again with += for the next close.
		/// </summary>
		public UiClosingDelegate _OnScreenClosingOneShot = () => { };
		public UiClosedDelegate _OnScreenClosed = () => { };
		public UiBecameVisible _OnScreenBecameVisible = () => { };
		public UiBecameInvisible _OnScreenBecameInvisible = () => { };

		/// <summary>
		/// Static and shared by every ScreenBase. The opened hook fires when opening begins, not
		/// when it completes. Both start as no-ops, so they are called without a null check.
		/// </summary>
		public static OnAnyScreenOpenedDelegate _OnAnyScreenOpened = (a) => { };
		public static OnAnyScreenClosedDelegate _OnAnyScreenClosed = (a) => { };

		[SerializeField]
		public ScreenConfiguration _ScreenConfiguration = new ScreenConfiguration();


		//
		// PRIVATE MEMBERS
		private UIVisibilityStateMachine _ScreenStateMachine = new UIVisibilityStateMachine();

		private const string TAG = "ScreenBase: ";


		//
		// PUBLIC PROPERTIES
		public ScreenState CurrentScreenState { get { return _ScreenStateMachine.CurrentState; }}
		public ScreenConfiguration ScreenConfig						{ get { return _ScreenConfiguration; } }
		public bool IsScreenInitialized 							{ get; private set; }
		/// <summary>
		/// True once Awake has run and the root (if any) has reached Initialized. For example,
		/// while the root is in PreparingScreens this is false, which makes CanAnimateTransition
		/// false and silences the OnEnable and OnDisable warnings.
		/// </summary>
		public bool IsGuiInitialized 								{ get { return (IsScreenInitialized && ((Root == null) || (Root.CurrentState == UIRoot.State.Initialized))); } }

		public bool IsFullyOpened 									{ get { return _ScreenStateMachine.IsFullyOpened; } }
		public bool IsOpenedOrOpening 								{ get { return _ScreenStateMachine.IsOpenedOrOpening; } }
		public bool IsClosing										{ get { return _ScreenStateMachine.IsClosing; } }
		public bool IsVisible 										{ get { return _ScreenStateMachine.IsVisible; } }
		public bool CanAnimateTransition							{ get { return IsGuiInitialized && _ScreenStateMachine.CanAnimateTransition; } }

		public UIRoot Root 											{ get; private set; }
		/// <summary>
		/// When this returns false, OnDisable during a scene change or shutdown leaves the state
		/// machine as it is instead of forcing it to Closed.
		/// </summary>
		protected virtual bool CloseWhenUnloaded 					{ get { return (true); } }


#region Opening / Closing / Toggle
		/// <summary>
		/// If a direct child holds a ScreenDataRoot, the screen opens here only when that data is
		/// already initialized. Otherwise opening is handed to the data root, and the method
		/// returns in both cases.
		/// </summary>
		public void OpenScreen()
		{
			ScreenDataRoot dataRoot = GetScreenDataRoot();
			if (dataRoot != null)
			{
				if (dataRoot.Initialized)
				{
					dataRoot.SetScreenDataActive(true);
					OpenScreenInternal();
				}
				else
				{
					dataRoot.OpenScreenWhenReady();
				}
				return;
			}

			OpenScreenInternal();
		}

		/// <summary>
		/// Requires play mode. With no root the object is simply activated, and no state change or
		/// callbacks happen.
		/// </summary>
		protected virtual void OpenScreenInternal()
		{
			if (!Application.isPlaying)
			{
				Debug.LogError("ScreenBase: Shouldn't open screen while not playing!");
				return;
			}
			if (Root == null)
			{
				Debug.LogWarning(TAG + "Screen \"{0}\" doesn't have a GUI Root parent!".Format_(gameObject.name), gameObject);
				enabled = true;
				gameObject.SetActive(true);
				return;
			}

			// During the root's Awake phase the request is only recorded.
			// UIRoot.EndScreenPreparations later sees the flag and opens the screen.
			if ((Root.CurrentState == UIRoot.State.Begin) || (Root.CurrentState == UIRoot.State.PreparingScreens))
			{
				ScreenConfig._EnableScreenImmediately = true;
				return;
			}

			_ScreenStateMachine.OpenUi(CanAnimateTransition);
		}


		public void CloseScreen()
		{
			CloseScreenInternal();
		}

		/// <summary>
		/// Mirrors opening, except that no flag is recorded while the root is preparing; the
		/// request goes straight to the state machine.
		/// </summary>
		protected virtual void CloseScreenInternal()
		{
			if (!Application.isPlaying)
			{
				Debug.LogError("ScreenBase: Shouldn't close screen while not playing!");
				return;
			}
			if (Root == null)
			{
				Debug.LogWarning(TAG + "Screen \"{0}\" doesn't have a GUI Root parent!".Format_(gameObject.name), gameObject);
				gameObject.SetActive(false);
				return;
			}
			
			_ScreenStateMachine.CloseUi(CanAnimateTransition);
		}


		/// <summary>
		/// Opening counts as open and Closing as not open. So asking to open while Opening, or to
		/// close while Closing, does nothing.
		/// </summary>
		public void SetScreenOpened(bool opened)
		{
			if (IsOpenedOrOpening != opened)
			{
				if (opened) OpenScreen();
				else CloseScreen();
			}
		}


		private void ForceImmediateClose()
		{
			_ScreenStateMachine.ForceImmediateClose();
		}


		/// <summary>
		/// Searches direct children only and returns the first match, or null if there is none.
		/// </summary>
		public ScreenDataRoot GetScreenDataRoot()
		{
			for(int i = 0; i < transform.childCount; ++i)
			{
				var screenDataRoot = transform.GetChild(i).GetComponent<ScreenDataRoot>();
				if (screenDataRoot != null)
				{
					return screenDataRoot;
				}
			}

			return null;
		}

#endregion

#region Component callbacks

		protected virtual void OnBeginOpening()
		{
		}

		protected virtual void OnOpened()
		{
		}

		protected virtual void OnBeginClosing()
		{
		}

		protected virtual void OnClosed()
		{
		}

		protected virtual void OnBecameVisible()
		{
		}

		protected virtual void OnBecameInvisible()
		{
		}


		//
		// MonoBehaviour's
		protected virtual void Awake()
		{
			// Outside play mode the root lookup and state machine setup are skipped, but the
			// screen is still marked initialized.
			if (Application.isPlaying)
			{
				var parent = transform.parent;
				// Only one level is searched: first a UIRoot on the parent, then the Root of a
				// ScreenSet on the parent.
				Root = (parent != null) ? parent.GetComponent<UIRoot>() : null;

				if (Root == null && parent != null)
				{
					// If this screen is wrapped inside of ScreenSet (probably multiple ScreenSets), search for root in ScreenSet.
					var screenSet = parent.GetComponent<ScreenSet>();
					if (screenSet != null)
					{
						Root = screenSet.Root;
					}
				}

				if (parent == null)
				{
					Debug.LogError(TAG + "Screen \"{0}\" does not have a parent!".Format_(gameObject.name), gameObject);
				}
				else
				if (Root == null)
				{
					Debug.LogError(TAG + "Screen \"{0}\" does not have a GUI Root in parent(s)!".Format_(gameObject.name), gameObject);
				}

				// Plain assignment replaces any handler already there; only the state-change
				// delegate is appended with +=.
				_ScreenStateMachine._OnUiOpening = OnScreenBeginOpening;
				_ScreenStateMachine._OnUiOpened = OnScreenOpened;
				_ScreenStateMachine._OnUiClosing = OnScreenBeginClosing;
				_ScreenStateMachine._OnUiClosed = OnScreenClosed;
				_ScreenStateMachine._OnUiBecameVisible = OnScreenBecameVisible;
				_ScreenStateMachine._OnUiBecameInvisible = OnScreenBecameInvisible;
				_ScreenStateMachine._OnUiStateChanged += OnScreenStateChanged;

				// Called last, because Initialize reads ScreenConfig and collects the transition
				// components on this object.
				_ScreenStateMachine.Initialize(this);
			}

			IsScreenInitialized = true;
		}


		protected virtual void OnEnable()
		{
			if (IsGuiInitialized)
			{
				if (GetScreenDataRoot() == null || GetScreenDataRoot().Initialized)
				{
					// A normal open sets the state to Opening before activating the object, so
					// this warning fires only when the object is enabled some other way.
					if ((CurrentScreenState != ScreenState.Opening) && (App.Get().isChangingScene == false) && (Application.isPlaying == true))
					{
						Debug.LogWarning(TAG + "Please, open screens ({0}) using OpenScreen(), do not enable it manually.".Format_(gameObject.name), gameObject);
					}
				}
			}
		}

		protected virtual void OnDisable()
		{
			if (IsGuiInitialized)
			{
				// A normal close sets the state to Closed before deactivating the object, so
				// reaching here with another state means the object was disabled directly.
				if ((CurrentScreenState != ScreenState.Closed) && Application.isPlaying)
				{
					if (App.Get().isChangingScene || App.IsShuttingDown)
					{
						if (CloseWhenUnloaded) ForceImmediateClose();
					}
					else
					{
						Debug.LogWarning(TAG + "Please, close screens ({0}) using CloseScreen(), do not disable it manually.".Format_(gameObject.name), gameObject);
					}
				}
			}
		}

		/// <summary>
		/// Clears only this instance's delegates; the static any-screen delegates keep their
		/// subscribers.
		/// </summary>
		protected virtual void OnDestroy()
		{
			_OnScreenOpened = null;
			_OnScreenOpening = null;
			_OnScreenClosed = null;
			_OnScreenClosing = null;
			_OnScreenClosingOneShot = null;
			_OnScreenBecameVisible = null;
			_OnScreenBecameInvisible = null;

			IsScreenInitialized = false;
		}


		//
		// Private component callbacks
		private void OnScreenBeginOpening()
		{
			OnBeginOpening();
			if (_OnScreenOpening != null) _OnScreenOpening.Invoke();

			_OnAnyScreenOpened(this);
		}

		private void OnScreenOpened()
		{
			OnOpened();
			if (_OnScreenOpened != null) _OnScreenOpened.Invoke();
		}


		private void OnScreenBeginClosing()
		{
			OnBeginClosing();
			if (_OnScreenClosingOneShot != null)
			{
				// The field is copied and cleared before the invoke, so a handler that subscribes
				// again lands in the now-empty field and is kept for the next close.
				var onScreenClosingOneShot = _OnScreenClosingOneShot;
				_OnScreenClosingOneShot = null;
				onScreenClosingOneShot.Invoke();
			}
			if (_OnScreenClosing != null) _OnScreenClosing.Invoke();
		}

		private void OnScreenClosed()
		{
			OnClosed();
			if (_OnScreenClosed != null) _OnScreenClosed.Invoke();

			_OnAnyScreenClosed(this);
		}


		private void OnScreenBecameVisible()
		{
			OnBecameVisible();
			if (_OnScreenBecameVisible != null) _OnScreenBecameVisible.Invoke();
		}

		private void OnScreenBecameInvisible()
		{
			OnBecameInvisible();
			if (_OnScreenBecameInvisible != null) _OnScreenBecameInvisible.Invoke();
		}


		private void OnScreenStateChanged()
		{
			// Lets the root recompute which screen blocks input after every state transition.
			if (Root != null) Root.OnScreenStateChanged();
		}

#endregion


		//
		// HELPER CLASSES
		[Serializable]
		public class ScreenConfiguration
		{
			[Tooltip("If disabled, camera scroll/drag functionality will be disabled on all children components.")]
			public bool _AllowCameraDrag = false;

			/// <summary>
			/// Set in the inspector, or by OpenScreenInternal while the root is preparing; read by
			/// UIRoot.EndScreenPreparations.
			/// </summary>
			public bool _EnableScreenImmediately = false;
			[HideInInspector]
			public bool _IsStackable = true;
			[Tooltip("If true, when this screen is opened, screens bellow will not receive input events. If false, events not processed by this screen will be sent to next screen(s).")]
			public bool _BlocksScreensBellow = true;
			[Tooltip("If checked, screen transition will be used if present, if unchecked, screen opening and closing will be instant.")]
			public bool _AllowScreenTransition = true;
		}
	}
}
