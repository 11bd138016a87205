/*
 * Adds a popup open/close lifecycle on top of the screen lifecycle inherited from
 * DynamicScreenComponentBase. OpenPopup and ClosePopup drive a UIVisibilityStateMachine. Awake
 * wires that machine's six callbacks to the OnPopup* methods, which raise the inherited _OnScreen*
 * delegates, so screen-event listeners are notified of popup transitions. When the configuration
 * flag is set, the inherited closing and closed hooks also close an open popup: animated while the
 * parent is closing, immediately once it has closed. Start asks the machine to disable the object
 * if it is still closed.
 */
using System;
using UnityEngine;

/// <summary>
/// All UI popups, screens etc(anything that wont start disabled)
/// use this as a base class for popup management functionality.
/// </summary>
namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class PopupScreenComponentBase : DynamicScreenComponentBase
	{
		#region members

		private const string TAG = "PopupScreenComponentBase: ";

		/// <summary>
		/// Cached after the first lookup; GetOrAddComponent creates the component if the object
		/// lacks it.
		/// </summary>
		private NewRequiredComponentsWithID _NewComponentsWithID;
		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if (_NewComponentsWithID == null)
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();

				return _NewComponentsWithID;
			}
		}

		/// <summary>
		/// Edited in the Inspector; its single flag decides whether the popup follows its parent
		/// screen's close.
		/// </summary>
		[SerializeField] private PopupScreenComponentConfiguration _PopupScreenComponentConfiguration = new PopupScreenComponentConfiguration();
		[Serializable]
		public class PopupScreenComponentConfiguration
		{
			[SerializeField] public bool _ClosePopupOnParentClose = false;
		}

		/// <summary>
		/// Created with the component, but its callbacks are only bound in Awake.
		/// </summary>
		private UIVisibilityStateMachine _PopupStateMachine = new UIVisibilityStateMachine();
		public bool IsOpenedOrOpening { get { return _PopupStateMachine.IsOpenedOrOpening; } }

		#endregion


		#region public interface

		/// <summary>
		/// Passes the animation choice straight to the state machine; the parameterless overloads
		/// below always request animation.
		/// </summary>
		public void OpenPopup(bool canAnimateTransition)
		{
			_PopupStateMachine.OpenUi(canAnimateTransition);
		}

		public void OpenPopup()
		{
			OpenPopup(true);
		}

		public void ClosePopup(bool canAnimateTransition)
		{
			_PopupStateMachine.CloseUi(canAnimateTransition);
		}

		public void ClosePopup()
		{
			ClosePopup(true);
		}

		#endregion


		#region overridden for private use

		protected override void OnScreenOpened()
		{
		}

		protected override void OnScreenOpening()
		{
		}

		/// <summary>
		/// If the popup is still open or opening after the parent has fully closed, it is closed at
		/// once without animation.
		/// </summary>
		protected override void OnScreenClosed()
		{
			if (_PopupScreenComponentConfiguration._ClosePopupOnParentClose)
			{
				if (_PopupStateMachine.IsOpenedOrOpening)
				{
					ClosePopup(false);
				}
			}
		}

		/// <summary>
		/// While the parent is still animating closed, the popup is closed with an animated
		/// transition.
		/// </summary>
		protected override void OnScreenClosing()
		{
			if (_PopupScreenComponentConfiguration._ClosePopupOnParentClose)
			{
				if (_PopupStateMachine.IsOpenedOrOpening)
				{
					ClosePopup();
				}
			}
		}

		protected override void OnScreenBecameVisible()
		{
		}

		protected override void OnScreenBecameInvisible()
		{
		}

		#endregion


		#region state machine callbacks

		/// <summary>
		/// The state machine calls each of these forwarders. Each one re-raises the matching
		/// inherited screen delegate, and the null check lets them run with no subscribers.
		/// </summary>
		protected void OnPopupOpened()
		{
			if (_OnScreenOpened != null)
				_OnScreenOpened();
		}

		protected void OnPopupOpening()
		{
			if (_OnScreenOpening != null)
				_OnScreenOpening();
		}

		protected void OnPopupClosed()
		{
			if (_OnScreenClosed != null)
				_OnScreenClosed();
		}

		protected void OnPopupClosing()
		{
			if (_OnScreenClosing != null)
				_OnScreenClosing();
		}

		protected void OnPopupBecameVisible()
		{
			if (_OnScreenBecameVisible != null)
				_OnScreenBecameVisible();
		}

		protected void OnPopupBecameInvisible()
		{
			if (_OnScreenBecameInvisible != null)
				_OnScreenBecameInvisible();
		}

		#endregion


		#region universal plugin functions

		/// <summary>
		/// Runs base.Awake first, then binds all six callbacks before Initialize(this) is called.
		/// </summary>
		protected void Awake()
		{
			base.Awake();

			_PopupStateMachine._OnUiOpened = OnPopupOpened;
			_PopupStateMachine._OnUiOpening = OnPopupOpening;
			_PopupStateMachine._OnUiClosed = OnPopupClosed;
			_PopupStateMachine._OnUiClosing = OnPopupClosing;
			_PopupStateMachine._OnUiBecameVisible = OnPopupBecameVisible;
			_PopupStateMachine._OnUiBecameInvisible = OnPopupBecameInvisible;
			_PopupStateMachine.Initialize(this);
		}

		protected void Start()
		{
			base.Start();

			// Runs after base.Start, so the state machine can switch the object off if no popup
			// was opened by then.
			_PopupStateMachine.DisableIfClosed();
		}

		#endregion
	}
}
