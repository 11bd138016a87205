/*
 * Shows one cover creation slot. It toggles between creating and idle views, displays the cover
 * being built, and shows a countdown and fill-bar progress. It also lets the player cancel the
 * build. Initialize sets the slot index. Events from the cover building data rebuild the view when
 * this slot starts or finishes, and Update refreshes the timer every frame. Cancelling refunds
 * currency, then plays a refund animation and a drag-indicator animation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI {

  [RequireComponent(typeof(BuildingScreenCoverCoverIndicator))]
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class BuildingScreenCoverBuildCoverIndicator : ScreenComponentBase, IUnitCreationSlot
	{
		private const string TAG = "BuildingScreenCoverBuildCoverIndicator: ";

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		private string _BuildingTimerLabelComponentID = "building_timer_label";

		[RequiredComponentID(typeof(Button), true)]
		[SerializeField]
		private string _CancelBuildButtonComponentID = "cancel_build_button";

		[RequiredComponentID(typeof(Transform), true)]
		[SerializeField]
		private string _EnableWhenCreatingCoverComponentID = "enable_when_creating_cover";

		[RequiredComponentID(typeof(Transform), true)]
		[SerializeField]
		private string _EnableWhenNotCreatingCoverComponentID = "enable_when_not_creating_cover";

	    [SerializeField]
		[RequiredComponentID(typeof(Image), true)]
		private string _BuildingProgressImageComponentID = "building_progress_image";

		[RequiredComponentID(typeof(Image), true)]
		[SerializeField]
		private string _InversedBuildingProgressImageComponentID = "inversed_building_progress_image";

		/// <summary>
		/// -1 until Initialize runs. RebuildGUI does nothing unless the index passes IsValidIndex.
		/// </summary>
		private int _SlotIndex = -1;

		private Text _BuildingTimerLabel;
		private Button _CancelBuildButton;
		private Transform _EnableWhenCreatingCover;
		private Transform _EnableWhenNotCreatingCover;
		private Image _BuildingProgressImage;
		private Image _InversedBuildingProgressImage;
		private BuildingScreenCoverCoverIndicator _CoverIndicator;
		private BuildingScreenCoverUnitInfo _BuildingScreenCoverUnitInfo;

		/// <summary>
		/// Set only while the slot is creating a cover. When it is null, UpdateTimerGUI shows a
		/// full bar and an empty inverse bar.
		/// </summary>
		private IRemainingTime _Timer;

		private void UpdateComponentsWithID()
		{
			_BuildingTimerLabel = NewComponentsWithID.GetRegisteredComponent< Text >(_BuildingTimerLabelComponentID);
			
			if (!_CancelBuildButtonComponentID.IsEmptyOrNull())
				_CancelBuildButton = NewComponentsWithID.GetRegisteredComponent<Button>(_CancelBuildButtonComponentID);
			
			_EnableWhenCreatingCover = NewComponentsWithID.GetRegisteredComponent<Transform>(_EnableWhenCreatingCoverComponentID);
			_EnableWhenNotCreatingCover = NewComponentsWithID.GetRegisteredComponent<Transform>(_EnableWhenNotCreatingCoverComponentID);

            if(!_BuildingProgressImageComponentID.IsEmptyOrNull())
                _BuildingProgressImage = NewComponentsWithID.GetRegisteredComponent<Image>(_BuildingProgressImageComponentID);
			if(!_InversedBuildingProgressImageComponentID.IsEmptyOrNull())
				_InversedBuildingProgressImage = NewComponentsWithID.GetRegisteredComponent<Image>(_InversedBuildingProgressImageComponentID);
        }
		
		public CoverInstituteBuildingDataHandler CoverBuildingData { get { return GameData.Get().CoverBuildingDataHandler; } }

		public int SlotIndex
		{
			get { return _SlotIndex; }
		}
		
		public void Initialize(int slotIndex)
		{
			// Found once, from ParentScreen upward. The cancel handler uses it to locate the list
			// indicator and the drag indicator parent.
			_BuildingScreenCoverUnitInfo = ParentScreen.GetComponentInParent< BuildingScreenCoverUnitInfo >();

			_SlotIndex = slotIndex;

			RebuildGUI();
		}
		
		protected void Awake()
		{
			UpdateComponentsWithID();

			// IDs are resolved first so the cancel button exists when its listener is added below.
			base.Awake();

			_CoverIndicator = GetComponent<BuildingScreenCoverCoverIndicator>();

			if (_CancelBuildButton != null)
				_CancelBuildButton.onClick.AddListener(OnCancelBuildButtonClicked);
		}
		
		protected void OnEnable()
		{
			RebuildGUI();
			
			// Subscribed on enable and removed on disable, so a hidden slot ignores start and
			// finish events. It is rebuilt on re-enable to catch changes it missed.
			CoverBuildingData._OnStartedCreatingCover += OnStartedCreatingCover;
			CoverBuildingData._OnFinishedCreatingCover += OnFinishedCreatingCover;
		}
		
		protected void OnDisable()
		{
			CoverBuildingData._OnStartedCreatingCover -= OnStartedCreatingCover;
			CoverBuildingData._OnFinishedCreatingCover -= OnFinishedCreatingCover;
		}
		
		protected void Update()
		{
			UpdateTimerGUI();
		}
		
		protected void RebuildGUI()
		{
			// Cleared first so an idle or invalid slot stops updating progress. The timer label
			// text is left as it was.
			_Timer = null;
			
			if (_SlotIndex.IsValidIndex())
			{
				bool isCreating = CoverBuildingData.IsCreatingCover(_SlotIndex);

				if (_EnableWhenCreatingCover != null)
					_EnableWhenCreatingCover.gameObject.SetActive(isCreating);
				
				if (_EnableWhenNotCreatingCover != null)
					_EnableWhenNotCreatingCover.gameObject.SetActive(!isCreating);
				
				if (isCreating)
				{
					_CoverIndicator.SetData(CoverBuildingData.GetCreatingCoverDataHandler(_SlotIndex));
				
					_Timer = CoverBuildingData.GetCreatingCoverTimer(_SlotIndex);
					
					UpdateTimerGUI();
				}
			}
		}
		
		protected void UpdateTimerGUI()
		{
			float unitProgress = 1.0f;
			float inversedUnitProgress = 0.0f;
			if (_Timer != null)
			{
				// The label and progress read remaining time from the same timer.
				_BuildingTimerLabel.text = TimeUtils.FormatDynamicTime(_Timer.GetRemainingTimeSecons());
                float referenceCreateUnitTime = CoverBuildingData.GetReferenceCreateCoverTime(_SlotIndex);
                float remainingTime = _Timer.GetRemainingTimeSecons();
				// Example: with a reference time of 60 s and 15 s left, inverse progress is 0.25
				// and progress is 0.75. Remaining time above the reference clamps to 1, which
				// gives progress 0.
				inversedUnitProgress = Mathf.Clamp01(remainingTime / referenceCreateUnitTime);
				unitProgress = 1.0f - inversedUnitProgress;
			}

			if(_BuildingProgressImage != null)
				_BuildingProgressImage.fillAmount = unitProgress;

			if(_InversedBuildingProgressImage != null)
				_InversedBuildingProgressImage.fillAmount = inversedUnitProgress;
		}	
	 
		private void OnStartedCreatingCover(int buildSlotIndex, CoverDataHandlerBase coverData)
		{
			// Events cover every slot, so only this slot's index triggers a rebuild.
			if (buildSlotIndex == _SlotIndex)
				RebuildGUI();
		}
		
		private void OnFinishedCreatingCover(int buildSlotIndex, CoverDataHandlerBase coverData)
		{
			if (buildSlotIndex == _SlotIndex)
				RebuildGUI();
		}
		
		private void OnCancelBuildButtonClicked()
		{
			CoverInstituteBuildingDataHandler coversBuildingData = GameData.Get().CoverBuildingDataHandler;
			
			if (coversBuildingData.CanCancelCoverCreating(SlotIndex))
			{
				// The cover data and refund are read before CancelCreatingCover so that they
				// describe the creation being cancelled.
				CoverDataHandlerBase creatingCoverData = coversBuildingData.GetCreatingCoverDataHandler(SlotIndex);
				
				SoftCurrency refund = coversBuildingData.RefundForCancellingCoverCreating(SlotIndex);
				
        coversBuildingData.CancelCreatingCover(SlotIndex);

				// anim refund
				var targets = new System.Collections.Generic.List< Transform >();
				// One target per currency type, all set to this slot, so every refunded currency
				// animates from here.
				for (int i=0; i< SoftCurrency.Count; ++i)
				{ targets.Add(transform); }
				GainedCurrencyAnimScreen.Get().AnimateSoftCurrency(refund, targets);
				
				// anim moving unit start indicator up to the list
				UnitCreationStartByDragIndicator drag = _BuildingScreenCoverUnitInfo.UnitCreationStartByDragIndicatorParent.GetFreeDragIndicator();
				// The free drag indicator gets the cancelled cover and its list indicator's
				// transform, then AnimateToOriginalUnit receives this slot's transform.
				drag.Initialize(creatingCoverData, _BuildingScreenCoverUnitInfo.FindUnitIndicator(creatingCoverData).transform);
				
				drag.AnimateToOriginalUnit(transform);
			}
		}

		/// <summary>
		/// Explicit interface member that exposes this component's transform to IUnitCreationSlot
		/// users.
		/// </summary>
		Transform IUnitCreationSlot.transform { get { return transform;} }
	}
}
