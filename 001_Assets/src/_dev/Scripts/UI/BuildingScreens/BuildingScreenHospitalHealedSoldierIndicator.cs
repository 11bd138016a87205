/*
 * Shows the state of one hospital bed, read from the shared HospitalDataHandler. Awake resolves
 * child components by their inspector IDs and gets the soldier indicator. Initialize must then be
 * called with the bed index: it wires the soldier button to cancel healing and draws the first
 * state. Start subscribes to the hospital's start-healing and finish-healing events and OnDestroy
 * unsubscribes; each handler redraws only when the event is for this bed. While the bed is
 * occupied, Update refreshes the fill images and time label every frame; otherwise it disables the
 * component until UpdateIndicator turns it back on.
 */
#region Using Directives
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
#endregion
namespace Our.UI
{
	/// <summary>
	/// Indicator of each healing bed displayed to the player on the building screen.
	/// Shows the soldier lying on it and animates the healing.
	/// Handles instant heal and cancel healing buttons.
	/// </summary>
	[RequireComponent(typeof(DynamicScreenComponent))]
	[RequireComponent(typeof(BuildingScreenHospitalSoldierIndicator))]
	public class BuildingScreenHospitalHealedSoldierIndicator : ScreenComponentBase, IUnitCreationSlot
	{
		private const string TAG = "BuildingScreenHospitalHealedSoldierIndicator: ";
		#region Events

		public delegate void OnOpenSoldierScreenButtonClickedDelegate(SoldierDataHandlerBase soldierData);

		#endregion

		#region Exposed to Inspector

		/// <summary>
		/// Each ID names a child registered with NewComponentsWithID and may be left blank;
		/// UpdateComponentsWithID skips the lookup for a blank button or image ID, and every use of
		/// a component checks for null.
		/// </summary>
		[SerializeField]
		[RequiredComponentID(typeof(Text), allowEmpty = true)]
		private string _RemainingTimeLabelComponentID = "remaining_time_label";

		[SerializeField]
		[RequiredComponentID(typeof(Button), allowEmpty = true)]
		private string _InstantHealButtonComponentID = "instant_heal_button";

		[SerializeField]
		[RequiredComponentID(typeof(Transform), allowEmpty = true)]
		private string _ActivateWhenHealedComponentID = "activate_when_healed";

		[SerializeField]
		[RequiredComponentID(typeof(Transform), allowEmpty = true)]
		private string _DeactivateWhenHealedComponentID = "deactivate_when_healed";

		[SerializeField]
		[RequiredComponentID(typeof(Image), allowEmpty = true)]
		private string _HealingProgressImageComponentID = "healing_progress_image";

		[SerializeField]
		[RequiredComponentID(typeof(Image), allowEmpty = true)]
		private string _InversedHealingProgressImageComponentID = "inversed_healing_progress_image";

		#endregion

		#region Variable Declarations


		// Components
		private Text _RemainingTimeLabel;
		private Button _InstantHealButton;
		private Transform _ActivateWhenHealed;
		private Transform _DeactivateWhenHealed; // optional
		/// <summary>
		/// These are lists because several images can share one ID, and every image in a list gets
		/// the same fill amount.
		/// </summary>
		private List<Image> _HealingProgressImage;
		private List<Image> _InversedHealingProgressImage; // optional
		private BuildingScreenHospitalSoldierIndicator _SoldierIndicator;
		private BuildingScreenHospitalUnitInfo _BuildingScreenHospitalUnitInfo;


		// Properties
		public int BedIndex { get; private set; }
		/// <summary>
		/// Mirrors BedIndex, so the slot and the hospital bed share one number.
		/// </summary>
		public int SlotIndex { get { return BedIndex; } }
		/// <summary>
		/// Set only by UpdateIndicator from IsBedOccupied; Update reads it to decide whether to
		/// keep polling.
		/// </summary>
		public bool IsHealing { get; private set; }

		Transform IUnitCreationSlot.transform { get { return transform; } }

		#endregion


		#region Public Methods

		public void Initialize(int bedIndex)
		{
			// Cached for the cancel animation, which needs the unit list and its pool of drag
			// indicators.
			_BuildingScreenHospitalUnitInfo = ParentScreen.GetComponentInParent<BuildingScreenHospitalUnitInfo>();
			BedIndex = bedIndex;
			// Removing before adding leaves exactly one subscription if Initialize runs more than
			// once; the soldier button then acts as the cancel-healing button.
			_SoldierIndicator._OnSoldierButtonClicked -= OnCancelHealingButtonClicked;
			_SoldierIndicator._OnSoldierButtonClicked += OnCancelHealingButtonClicked;
			UpdateIndicator();
            // Set once here even for an empty bed, because Update refreshes the label only while
            // healing.
            UpdateRemainingTimeLabel();
		}

		#endregion


		#region Mono

		override protected void Awake()
		{
			// update components by ID
            UpdateComponentsWithID();

			base.Awake();
			_SoldierIndicator = gameObject.GetOrAddComponent<BuildingScreenHospitalSoldierIndicator>();
		}

		override protected void Start()
		{
			base.Start();

			// register callbacks to the singletons
			var hospitalData = GameData.Get().HospitalDataHandler;
			// Every bed's indicator receives every event from the shared hospital data; the
			// handlers filter by bed index.
			hospitalData._OnSoldierStartHealing += OnSoldierStartHealing;
			hospitalData._OnSoldierFinishedHealing += OnSoldierFinishedHealing;
			if(_InstantHealButton != null)
			{
				_InstantHealButton.onClick.AddListener(OnInstnantHealButtonClicked);
			}
		}

		/// <summary>
		/// Draws the fill images first, then either refreshes the time or switches itself off, so
		/// an empty bed costs no per-frame work.
		/// </summary>
		protected void Update()
		{
			UpdateHealingProgressIndicators();
			if (IsHealing)
			{
				UpdateRemainingTimeLabel();
			}
			else
			{
				// The progress call above has already drawn the idle state (full fill, empty
				// inverse fill) before polling stops.
				enabled = false;
			}
		}

		override protected void OnDestroy()
		{
			base.OnDestroy();

			// unregister callbacks from the singletons
			var hospitalData = GameData.Get().HospitalDataHandler;
			hospitalData._OnSoldierStartHealing -= OnSoldierStartHealing;
			hospitalData._OnSoldierFinishedHealing -= OnSoldierFinishedHealing;
		}

        protected void UpdateComponentsWithID()
        {
            // The label, and both transforms below, are looked up even when their ID is blank;
            // their uses check for null.
            _RemainingTimeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_RemainingTimeLabelComponentID);

            if (!_InstantHealButtonComponentID.IsEmptyOrNull())
            {
                _InstantHealButton = NewComponentsWithID.GetRegisteredComponent<Button>(_InstantHealButtonComponentID);
            }

			_ActivateWhenHealed = NewComponentsWithID.GetRegisteredComponent<Transform>(_ActivateWhenHealedComponentID);
			_DeactivateWhenHealed = NewComponentsWithID.GetRegisteredComponent<Transform>(_DeactivateWhenHealedComponentID);

            if (!_HealingProgressImageComponentID.IsEmptyOrNull())
            {
				_HealingProgressImage = NewComponentsWithID.GetRegisteredComponents<Image>(_HealingProgressImageComponentID);
            }

            if (!_InversedHealingProgressImageComponentID.IsEmptyOrNull())
            {
				_InversedHealingProgressImage = NewComponentsWithID.GetRegisteredComponents<Image>(_InversedHealingProgressImageComponentID);
            }
        }
		#endregion


		#region Display

		private void UpdateRemainingTimeLabel()
		{
			float remainingTime = GameData.Get().HospitalDataHandler.GetRemainingSecondsToHeal(BedIndex);
			if (_RemainingTimeLabel != null)
			{
				_RemainingTimeLabel.text = TimeUtils.FormatDynamicTime(remainingTime);
			}
		}

		private	void UpdateHealingProgressIndicators()
		{
			// These defaults (full fill, empty inverse fill) apply whenever the bed is not
			// healing.
			float progress = 1f;
			float inverseProgress = 0f;
			if (IsHealing)
			{
				var hospitalData = GameData.Get().HospitalDataHandler;
				float referenceDuration = hospitalData.GetReferenceHealingDuration(BedIndex);
				float remainingTime = hospitalData.GetRemainingSecondsToHeal(BedIndex);
				// Example: a reference duration of 60 and 15 seconds remaining give 0.25 inverse
				// progress and 0.75 progress; the clamp keeps both in the 0 to 1 range.
				inverseProgress = Mathf.Clamp01(remainingTime / referenceDuration);
				progress = 1f - inverseProgress;
			}
			if (_HealingProgressImage != null)
			{
				_HealingProgressImage.ForEach(img => img.fillAmount = progress);
			}

			if (_InversedHealingProgressImage != null)
			{
				_InversedHealingProgressImage.ForEach(img => img.fillAmount = inverseProgress);
			}
		}

		private void UpdateIndicator()
		{
			var hospitalData = GameData.Get().HospitalDataHandler;
			// Occupancy is the only source of IsHealing.
			IsHealing = hospitalData.IsBedOccupied(BedIndex);

			if (_ActivateWhenHealed != null)
			{
				// Despite their names, this object is shown while the bed is occupied and the one
				// below only while it is empty.
				_ActivateWhenHealed.gameObject.SetActive(IsHealing);

			}
			if (_DeactivateWhenHealed != null)
			{
				_DeactivateWhenHealed.gameObject.SetActive(!IsHealing);
			}

			if (IsHealing)
			{
				// Restarts the Update polling that stopped when the bed was last empty.
				enabled = true;
                // The soldier shown is looked up by the type ID stored on the bed; it is not
                // cleared when the bed empties.
                _SoldierIndicator.SetData(GameData.Get().GetDataHandler<SoldierDataHandlerBase>(hospitalData.GetSoldierGameDataTypeIDOnBed(BedIndex)));
			}
			// Redraws the fills at once instead of waiting for the next Update.
			UpdateHealingProgressIndicators();
		}

		#endregion


		#region Callbacks
		/////// CALLBACKS ///////

		private void OnInstnantHealButtonClicked()
		{
			GameData.Get().HospitalDataHandler.InstantHealSoldier(BedIndex);
		}

        private void OnCancelHealingButtonClicked(SoldierDataHandlerBase soldierData)
		{
			var hospitalData = GameData.Get().HospitalDataHandler;
			// If the hospital refuses the cancel, the click does nothing.
			if (hospitalData.CanCancelHealingSoldier(BedIndex))
			{
				// The refund is read before CancelHealingSoldier runs, while the bed still holds
				// the soldier.
				var refundedSoftCurrency = hospitalData.RefundForCancellingHealingSoldier(BedIndex);
				hospitalData.CancelHealingSoldier(BedIndex);

				var startObjects = new List<Transform>();
                // One start transform per SoftCurrency.Count entry, all this slot, so every
                // currency animation starts from this bed.
                for(int i = 0; i < SoftCurrency.Count; i++)
                {
                    startObjects.Add(transform);
                }
				GainedCurrencyAnimScreen.Get().AnimateSoftCurrency(refundedSoftCurrency, startObjects);

				// Relies on Initialize having cached the unit info; the pooled indicator is set up
				// with the soldier's entry in the unit list, and AnimateToOriginalUnit is called
				// with this slot's transform.
				var unitCreationStartByDragIndicator = _BuildingScreenHospitalUnitInfo.UnitCreationStartByDragIndicatorParent.GetFreeDragIndicator();
				unitCreationStartByDragIndicator.Initialize(soldierData, _BuildingScreenHospitalUnitInfo.FindUnitIndicator(soldierData).transform);
				unitCreationStartByDragIndicator.AnimateToOriginalUnit(transform);
			}
		}

		private void OnSoldierStartHealing(int bedIndex, string soldierGameDataTypeID)
		{
			if (bedIndex == BedIndex)
			{
				UpdateIndicator();
			}
		}

		private void OnSoldierFinishedHealing(int bedIndex, string soldierGameDataTypeID)
		{
			if (bedIndex == BedIndex)
			{
				UpdateIndicator();
			}
		}

		#endregion
	}
}
