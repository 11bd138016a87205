/*
 * Drives an ad-based timed boost panel whose data comes from a subclass-supplied BoostDataHandler.
 * Awake resolves UI components by their registered IDs and wires the button to the handler's
 * ActivateBoost. While the screen is visible, handler events trigger RebuildGUI, which sets button
 * state, labels, active/inactive objects and animator triggers. Update refreshes the fill image
 * and countdown texts every frame from the handler's timer. Handler events subscribed in
 * OnScreenBecameVisible are removed in OnScreenBecameInvisible.
 */
namespace Our.UI
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.Serialization;
	using UnityEngine.UI;
	using Our.UI;

	public abstract class UnitCreationBoostGUI : ScreenComponentBase
	{
		private const string TAG = "UnitCreationBoostGUI: ";

		[RequiredComponentID(typeof(Animator)), SerializeField]
		protected string _BoostAnimatorComponentID = string.Empty;

		/// <summary>
		/// Stays null when _BoostAnimatorComponentID is empty, because the lookup is skipped;
		/// RebuildGUI checks for that before firing triggers.
		/// </summary>
		private List<Animator> _BoostAnimators;

		[SerializeField, FormerlySerializedAs("_HealingBoostButtonComponentID")]
		[RequiredComponentID(typeof(Button))]
		protected string _BoostButtonComponentID = "boost_button";
		private Button _BoostButton;

		[FormerlySerializedAs("_HealingBoostButtonTextComponentID")]
		[SerializeField, RequiredComponentID(typeof(Text))]
		protected string _BoostButtonTextComponentID = "boost_button_text";
		private Text _BoostButtonText;

		[SerializeField, FormerlySerializedAs("_HealingBoostButtonString")]
		private LocalisedString _BoostButtonString = new LocalisedString();

		[SerializeField, FormerlySerializedAs("_HealingBoostRemainingTimeIndicatorImageComponentID"),
			RequiredComponentID(typeof(Image))]
		protected string _BoostRemainingTimeIndicatorImageComponentID = "boost_remaining_time_indicator_image";
		private Image _BoostRemainingTimeIndicatorImage;

		[SerializeField, FormerlySerializedAs("_RemainingHealingBoostText1ComponentID"),
			RequiredComponentID(typeof(Text))]
		protected string _RemainingBoostText1ComponentID = "remaining_boost_text_1";
		private Text _RemainingBoostText1;

		[SerializeField, FormerlySerializedAs("_RemainingHealingBoostText2ComponentID"),
			RequiredComponentID(typeof(Text))]
		protected string _RemainingBoostText2ComponentID = "remaining_boost_text_2";
		private Text _RemainingBoostText2;

		[FormerlySerializedAs("_HealingBoostDescriptionTextComponentID")]
		[SerializeField, RequiredComponentID(typeof(Text))]
		protected string _BoostDescriptionTextComponentID = "boost_description_text";
		private Text _BoostDescriptionText;

		[SerializeField, FormerlySerializedAs("_HealingBoostDescriptionString")]
		private LocalisedString _BoostDescriptionString = new LocalisedString();

		[SerializeField, FormerlySerializedAs("_RemainingHealingBoostFormatForButton")]
		private TimeFormatter _RemainingBoostFormatForButton = new TimeFormatter();

		[SerializeField, FormerlySerializedAs("_RemainingHealingBoostFormat1")]
		private TimeFormatter _RemainingBoostFormat1 = new TimeFormatter();

		[SerializeField, FormerlySerializedAs("_RemainingHealingBoostFormat2")]
		private TimeFormatter _RemainingBoostFormat2 = new TimeFormatter();

		[FormerlySerializedAs("_EnableOnHealingBoostActiveComponentID"), SerializeField, RequiredComponentID(typeof(Transform))]
		protected string _EnableOnBoostActiveComponentID = "enable_on_boost_active";
		private List<Transform> _EnableOnBoostActive = new List<Transform>();

		[SerializeField, FormerlySerializedAs("_EnableOnHealingBoostInactiveComponentID"), RequiredComponentID(typeof(Transform))]
		protected string _EnableOnBoostInactiveComponentID = "enable_on_boost_inactive";
		private List<Transform> _EnableOnBoostInactive = new List<Transform>();
		/// <summary>
		/// Trigger names sent to every boost animator, chosen by whether the boost is active.
		/// </summary>
		private string _BoostAnimatorTriggerOnActive = "BoostActivated";
		private string _BoostAnimatorTriggerOnInactive = "BoostDeactivated";

		abstract protected UnitCreationBoostDataHandler BoostDataHandler
		{
			get;
		}

		/// <summary>
		/// Each field is filled from the registry by its configured ID; the list lookups return
		/// every component registered under that ID.
		/// </summary>
		private void UpdateComponentsWithID()
		{
			if (!string.IsNullOrEmpty(this._BoostAnimatorComponentID))
			{
				this._BoostAnimators = NewComponentsWithID.GetRegisteredComponents<Animator>(this._BoostAnimatorComponentID);
			}

			this._BoostButton = NewComponentsWithID.GetRegisteredComponent<Button>(this._BoostButtonComponentID);
			this._BoostButtonText = NewComponentsWithID.GetRegisteredComponent<Text>(this._BoostButtonTextComponentID);
			this._BoostRemainingTimeIndicatorImage = NewComponentsWithID.GetRegisteredComponent<Image>(this._BoostRemainingTimeIndicatorImageComponentID);
			this._RemainingBoostText1 = NewComponentsWithID.GetRegisteredComponent<Text>(this._RemainingBoostText1ComponentID);
			this._RemainingBoostText2 = NewComponentsWithID.GetRegisteredComponent<Text>(this._RemainingBoostText2ComponentID);
			this._BoostDescriptionText = NewComponentsWithID.GetRegisteredComponent<Text>(this._BoostDescriptionTextComponentID);
			this._EnableOnBoostActive = NewComponentsWithID.GetRegisteredComponents<Transform>(this._EnableOnBoostActiveComponentID);
			this._EnableOnBoostInactive = NewComponentsWithID.GetRegisteredComponents<Transform>(this._EnableOnBoostInactiveComponentID);
		}

		/// <summary>
		/// The rebuild after subscribing catches up with any boost change that happened while the
		/// screen was hidden and unsubscribed.
		/// </summary>
		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();
			this.BoostDataHandler._OnBoostActivated += this.OnBoostActivated;
			this.BoostDataHandler._OnBoostDeactivated += this.OnBoostActivated;

			this.RebuildGUI();
		}

		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();
			this.BoostDataHandler._OnBoostActivated -= this.OnBoostActivated;
			this.BoostDataHandler._OnBoostDeactivated -= this.OnBoostActivated;
		}

		protected void Awake()
		{
			// Lookups run first so _BoostButton is assigned before the click listener is attached
			// below.
			this.UpdateComponentsWithID();

			base.Awake();

			this._BoostButton.onClick.AddListener(this.OnBoostButtonClicked);
		}

		protected void Update()
		{
			// Stays 0 while no boost is active, so the fill empties and both texts format zero
			// seconds.
			float remainingBoostSecs = 0.0f;
			if (this.BoostDataHandler.IsBoostActive())
			{
				remainingBoostSecs = this.BoostDataHandler.BoostTimer.GetRemainingTimeSecons();
			}

			// The fill is the remaining fraction of the full duration; 900 seconds left of 1800
			// gives 0.5.
			this._BoostRemainingTimeIndicatorImage.fillAmount = remainingBoostSecs / this.BoostDataHandler.GetBoostTotalDurationSecs();
			this._RemainingBoostText1.text = this._RemainingBoostFormat1.Format(remainingBoostSecs);
			this._RemainingBoostText2.text = this._RemainingBoostFormat2.Format(remainingBoostSecs);
		}

		protected virtual void RebuildGUI()
		{
			bool boostActive = this.BoostDataHandler.IsBoostActive();

			// The button is clickable only while the handler reports that the boost timer is not
			// running.
			this._BoostButton.interactable = this.BoostDataHandler.CanActivateBoost();

			this.RebuildGUI_BoostButtonText();

			// Shows the percentage bonus; a multiplier of 0.7 gives 30.
			this._BoostDescriptionText.text = this._BoostDescriptionString.Format(this.BoostDataHandler.CalcBoostPercentageBonus());

			// The two object groups are toggled opposite to each other, so only one group is shown
			// at a time.
			this._EnableOnBoostActive.ForEach(t => t.gameObject.SetActive(boostActive));
			this._EnableOnBoostInactive.ForEach(t => t.gameObject.SetActive(!boostActive));

			if (!this._BoostAnimators.IsEmptyOrNull())
			{
				var trigger = boostActive ? this._BoostAnimatorTriggerOnActive : this._BoostAnimatorTriggerOnInactive;
				this._BoostAnimators.ForEach(a => a.SetTrigger(trigger));
			}

			// Refreshes the fill and countdown texts now instead of waiting for the next frame.
			this.Update();
		}

		private void RebuildGUI_BoostButtonText()
		{
			var durationString = this._RemainingBoostFormatForButton.Format(this.BoostDataHandler.GetBoostTotalDurationSecs());
			string labelText;
			// With no localized string, the label is the formatted total duration alone; otherwise
			// the duration is inserted into that string.
			if (this._BoostButtonString.IsEmpty)
			{
				labelText = durationString;
			}
			else
			{
				labelText = this._BoostButtonString.Format(durationString);
			}
			this._BoostButtonText.text = labelText;
		}

		private void OnBoostActivated()
		{
			this.RebuildGUI();
		}

		private void OnBoostDeactivated()
		{
			this.RebuildGUI();
		}

		private void OnBoostButtonClicked()
		{
			// The handler decides what happens next (confirmation dialog or no-ads warning); this
			// GUI updates only when the handler's events fire.
			this.BoostDataHandler.ActivateBoost();
		}
	}
}
