/*
 * Shows a single shared waiting popup with a description, a countdown timer and an optional cancel
 * button. Awake registers the instance, resolves the text and button references by their IDs and
 * hooks the button. An OpenScreen overload then fills in the texts and opens the screen, and
 * Update counts the stored time down and redraws the timer every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	using Action = System.Action;
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class WaitingPopupScreen : BaseUnityUIScreen
	{
		private const string TAG = "WaitingPopupScreen: ";

		private const bool CheckForErrors = true;

		/// <summary>
		/// Seconds left on the countdown, set by OpenScreen and lowered toward 0 by Update.
		/// </summary>
		[NonSerialized]
		public float _RemainingTimeSecs;

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Text), true)]
		protected string _DescriptionTextComponentID = "description_text";

		[RequiredComponentIDAttribute(typeof(Text), true)]
		[SerializeField]
		protected string _TimerTextComponentID = "timer_text";

		[RequiredComponentIDAttribute(typeof(Button), true)]
		[SerializeField]
		protected string _CancelButtonComponentID = "cancel_button";

		// Serializable members
		[SerializeField]
		private TimeFormatter _TimeFormatter = new TimeFormatter();

		// Local members
		private static WaitingPopupScreen _Instance;

		private Text _DescriptionText;
		private Text _TimerText;
		private Button _CancelButton;
		private NewRequiredComponentsWithID _NewComponentsWithID;
		/// <summary>
		/// One-shot cancel handler that is replaced on each open and cleared just before it runs.
		/// </summary>
		private Action _OnCancelButtonClicked;

		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				// Fetched, or added if absent, on first use and then cached.
				if (this._NewComponentsWithID == null)
				{
					this._NewComponentsWithID = this.gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}

				return this._NewComponentsWithID;
			}
		}

		/// <summary>
		/// OpenScreen and Update use these references, so this has to run first; Awake calls it.
		/// </summary>
		private void UpdateComponentsWithID()
		{
			this._DescriptionText = this.NewComponentsWithID.GetRegisteredComponent<Text>(this._DescriptionTextComponentID);
			this._TimerText = this.NewComponentsWithID.GetRegisteredComponent<Text>(this._TimerTextComponentID);
			this._CancelButton = this.NewComponentsWithID.GetRegisteredComponent<Button>(this._CancelButtonComponentID);
		}

		public static WaitingPopupScreen Get()
		{
			return _Instance;
		}

		public void OpenScreen(string description, float remainingTimeSecs)
		{
			// Without a handler the cancel button is hidden, and any handler left over from an
			// earlier open is dropped.
			this._OnCancelButtonClicked = null;

			this._RemainingTimeSecs = remainingTimeSecs;
			this._DescriptionText.text = description;
			this._CancelButton.gameObject.SetActive(false);

			this.OpenScreen();
		}

		public void OpenScreen(string description, float remainingTimeSecs, Action onCancelButtonClicked)
		{
			this._OnCancelButtonClicked = onCancelButtonClicked;

			this._RemainingTimeSecs = remainingTimeSecs;
			this._DescriptionText.text = description;
			this._CancelButton.gameObject.SetActive(true);

			this.OpenScreen();
		}

		protected void Awake()
		{
			// Check for instance
			if (WaitingPopupScreen._Instance == null)
			{
				WaitingPopupScreen._Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				// A duplicate stops here, so its references stay unresolved and its button is
				// never hooked.
				return;
			}

			this.UpdateComponentsWithID();

			base.Awake();

			this._CancelButton.onClick.AddListener(OnCancelButtonClicked);
		}

		protected void Update()
		{
			// The result is clamped at 0: with 0.01 s left and a 0.016 s frame it becomes 0, not
			// -0.006.
			this._RemainingTimeSecs = Mathf.Max(0, this._RemainingTimeSecs - Time.deltaTime);
			this._TimerText.text = this._TimeFormatter.Format(this._RemainingTimeSecs);
		}

		private void OnCancelButtonClicked()
		{
			if (this._OnCancelButtonClicked != null)
			{
				Action localCancelButtonClicked = this._OnCancelButtonClicked;
				// The field is cleared before the call, so a second click does nothing, and a
				// handler set by a new OpenScreen inside the callback is not wiped.
				this._OnCancelButtonClicked = null;

				localCancelButtonClicked();
			}
		}
	}
}
