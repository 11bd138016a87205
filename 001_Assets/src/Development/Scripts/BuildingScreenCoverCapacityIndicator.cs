/*
 * Screen component showing how many cover creation slots are free out of the building's capacity,
 * as text, a fill image and an Animator integer. Awake resolves the UI parts by registered ID and
 * binds the nested animator wrapper. While the screen is visible it subscribes to the cover
 * building's level, creation-start, creation-finish and premium-slot events, each of which redraws
 * the whole display, and it unsubscribes when the screen hides.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    
    public class BuildingScreenCoverCapacityIndicator: ScreenComponentBase
    {
        private const string TAG = "BuildingScreenCoverCapacityIndicator: ";

        #region Fields
        /// <summary>
        /// Each ID names a component registered under NewComponentsWithID, and the attribute
        /// records the expected type.
        /// </summary>
        [SerializeField] [RequiredComponentID(typeof(Animator), isReadOnly: true)] private string _AnimatorComponentID = "capacity_animator";
        [SerializeField] [RequiredComponentID(typeof(Text), isReadOnly: true)] private string _CapacityTextComponentID = "capacity_text";
        [SerializeField] [RequiredComponentID(typeof(Text), isReadOnly: true)] private string _MaxCapacityTextComponentID = "max_capacity_text";
        [RequiredComponentID(typeof(Image), isReadOnly: true)][SerializeField] private string _CapacityIndicatorProgressImageComponentID = "capacity_indicator_progress_image";

        /// <summary>
        /// Nested wrapper whose _Capacity property drives the Animator integer parameter named
        /// capacity.
        /// </summary>
        [SerializeField] AnimatorController _AnimatorController = new AnimatorController();

        private Animator _Animator;
        private Text _CapacityText;
        private Text _MaxCapacityText;
        private Image _CapacityIndicatorProgressImage;
        #endregion

        #region Methods
        private void UpdateComponentsWithID()
        {
            _Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
            _CapacityText = NewComponentsWithID.GetRegisteredComponent<Text>(_CapacityTextComponentID);
            _MaxCapacityText = NewComponentsWithID.GetRegisteredComponent<Text>(_MaxCapacityTextComponentID);
            _CapacityIndicatorProgressImage = NewComponentsWithID.GetRegisteredComponent<Image>(_CapacityIndicatorProgressImageComponentID);
        }
        #endregion

        #region Properties
        protected CoverInstituteBuildingDataHandler CoverBuildingData
        {
            get { return GameData.Get().CoverBuildingDataHandler; }
        }
        #endregion

        #region ClassImplementation

        protected void Awake()
        {
            // Components are looked up before base.Awake and before Initialize, which needs
            // _Animator already set.
            UpdateComponentsWithID();
            base.Awake();

            _AnimatorController.Initialize(_Animator);
        }

        protected override void OnScreenBecameVisible()
        {
            base.OnScreenBecameVisible();
            
            CoverBuildingData._OnBuildingLevelChanged += OnBuildingLevelChanged;
            CoverBuildingData._OnStartedCreatingCover += OnStartedCreatingCover;
            CoverBuildingData._OnFinishedCreatingCover += OnFinishedCreatingCover;
            CoverBuildingData.CoverCreationSlotsDataHandler._OnUnlockedPremiumSlotsChanged += OnUnlockedPremiumSlotsChanged;

            // Refreshes at once on becoming visible, since changes made while hidden were not
            // observed.
            UpdateCapacityGUI();
        }

        protected override void OnScreenBecameInvisible()
        {
            base.OnScreenBecameInvisible();

            // Removes the same four handlers so the hidden screen stops redrawing.
            CoverBuildingData._OnBuildingLevelChanged -= OnBuildingLevelChanged;
            CoverBuildingData._OnStartedCreatingCover -= OnStartedCreatingCover;
            CoverBuildingData._OnFinishedCreatingCover -= OnFinishedCreatingCover;
            CoverBuildingData.CoverCreationSlotsDataHandler._OnUnlockedPremiumSlotsChanged -= OnUnlockedPremiumSlotsChanged;
        }
        
        void UpdateCapacityGUI()
        {
            int maxCapacity = CoverBuildingData.CurrentBuildingData._CreatingCoverSlotsCapacity;
            // Free slots are capacity minus the count from CalculateCurrentlyCreatedCoversCount,
            // e.g. capacity 4 with 1 counted shows 3 and 4 and fills the image to 0.75.
            int currentCapacity = maxCapacity - CoverBuildingData.CalculateCurrentlyCreatedCoversCount();
            
            _CapacityText.text = currentCapacity.ToString();
            _MaxCapacityText.text = maxCapacity.ToString();
            // Float division, so a zero capacity produces NaN or infinity instead of throwing.
            _CapacityIndicatorProgressImage.fillAmount = ((float)currentCapacity / (float)maxCapacity);
			_AnimatorController._Capacity.SetValue(currentCapacity);
        }
        #endregion

        #region CoverBuildingData callbacks

        void OnBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            UpdateCapacityGUI();
        }
        
        void OnStartedCreatingCover(int slotIndex, CoverDataHandlerBase coverDataHandler)
        {
            UpdateCapacityGUI();
        }

        void OnFinishedCreatingCover(int slotIndex, CoverDataHandlerBase coverDataHandler)
        {
            UpdateCapacityGUI();
        }

        void OnUnlockedPremiumSlotsChanged()
        {
            UpdateCapacityGUI();
        }

        #endregion

        [Serializable]
        private class AnimatorController: GUIAnimatorControllerBase
		{
            /// <summary>
            /// Set from UpdateCapacityGUI through SetValue with the current free-slot count.
            /// </summary>
            public GUIAnimatorIntProperty _Capacity = new GUIAnimatorIntProperty("capacity");
			
            public AnimatorController(): base(){}
			
			protected override void RegisterProperties()
			{
				AddProperty(_Capacity);
			}
		}
    }
}
