/*
 * Builds and orders one build-cover indicator per creation slot allowed by the current building
 * level. It then fills the remaining places with promoted slot placeholders. It rebuilds while its
 * screen is visible and again whenever the building level or the unlocked premium slots change.
 * The base class reads the indicators through the count and index overrides.
 */
using UnityEngine;

namespace Our.UI {
  public class BuildingScreenCoverBuildCoversIndicatorManager : UnitCreationSlotParent
	{
		private const string TAG = "BuildingScreenCoverBuildCoversIndicatorManager: ";

		[Tooltip("Prefab for indicators of currently built covers.")]
		[SerializeField]
		private BuildingScreenCoverBuildCoverIndicator _BuildCoverIndicatorPrefab;
		
		[SerializeField]
		[Tooltip("Slots for future indicators of created covers unlocked by leveling this builing up.")]
		private PromotedLevelUpSlotIndicatorList _CreatedCoversPromotedSlots = new PromotedLevelUpSlotIndicatorList();

        /// <summary>
        /// List position equals slot index. New indicators are only appended, so existing ones keep
        /// their positions.
        /// </summary>
        private System.Collections.Generic.List< BuildingScreenCoverBuildCoverIndicator > _BuildCoverIndicatorsList = new System.Collections.Generic.List< BuildingScreenCoverBuildCoverIndicator >();

		public CoverInstituteBuildingDataHandler CoverBuildingData { get { return GameData.Get().CoverBuildingDataHandler; } }

	override protected int GetUnitIndicatorsCount() 
	{
         return _BuildCoverIndicatorsList.Count;
    }
    
    
	override protected IUnitCreationSlot GetUnitIndicator(int index)
	{
        return _BuildCoverIndicatorsList[index];
    }
    
    

    protected override void OnScreenBecameVisible()
    {
      base.OnScreenBecameVisible();
      
      RebuildGUI();
      
      // Handlers are attached when the screen becomes visible and detached when it becomes
      // invisible, so rebuilds only happen while it is shown.
      CoverBuildingData._OnBuildingLevelChanged += OnBuildingLevelChanged;
      CoverBuildingData.CoverCreationSlotsDataHandler._OnUnlockedPremiumSlotsChanged += OnUnlockedPremiumSlotsChanged;
    }
    
    protected override void OnScreenBecameInvisible()
    {
      base.OnScreenBecameInvisible();
      
      CoverBuildingData._OnBuildingLevelChanged -= OnBuildingLevelChanged;
      CoverBuildingData.CoverCreationSlotsDataHandler._OnUnlockedPremiumSlotsChanged -= OnUnlockedPremiumSlotsChanged;
    }
    
		protected void RebuildGUI()
		{
			UpdateBuildCoverIndicators();
			UpdatePromotedCreatedCoversSlots();
		}
		
		protected void UpdateBuildCoverIndicators()
		{
			// Reuses existing indicators and creates any that are missing. Example: capacity 3
			// with 1 existing creates indices 1 and 2. Indicators beyond the capacity are left in
			// place.
			for (int i = 0; i < CoverBuildingData.CurrentBuildingData._CreatingCoverSlotsCapacity; ++i)
			{
				BuildingScreenCoverBuildCoverIndicator indicator = null;

				if (i < _BuildCoverIndicatorsList.Count)
					indicator = _BuildCoverIndicatorsList[i];
				else
					indicator = InstantiateBuildCoverIndicator(i);

			    // Keeps the sibling order under the parent in step with the slot order.
			    indicator.transform.SetSiblingIndex(i);

			}
		}

		protected void UpdatePromotedCreatedCoversSlots()
		{
			// Runs after the indicators are updated, so the promoted slots are configured from the
			// current indicator count.
			int displayedSlots = _BuildCoverIndicatorsList.Count;

			_CreatedCoversPromotedSlots.Configure(CoverBuildingData.CoverCreationSlotsDataHandler, UnitSlotParent, displayedSlots);
		}

		private BuildingScreenCoverBuildCoverIndicator InstantiateBuildCoverIndicator(int indicatorIndex)
		{
			GameObject clone = OurPrefabUtils.Instatiate(_BuildCoverIndicatorPrefab.gameObject) as GameObject;

			BuildingScreenCoverBuildCoverIndicator indicator = clone.GetComponent< BuildingScreenCoverBuildCoverIndicator >();

			clone.transform.SetParent(UnitSlotParent, false);

			// Called only when the index equals the list count, so this Insert appends.
			_BuildCoverIndicatorsList.Insert(indicatorIndex, indicator);
			
			// Parented before Initialize, which resolves the unit info through ParentScreen and
			// builds the slot's view.
			indicator.Initialize(indicatorIndex);

			return indicator;
		}
		
		private void OnBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
			RebuildGUI();
		}

		private void OnUnlockedPremiumSlotsChanged()
		{
			RebuildGUI();
		}
	}
}
