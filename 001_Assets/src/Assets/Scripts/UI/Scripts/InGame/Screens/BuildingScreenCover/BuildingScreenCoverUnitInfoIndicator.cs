/*
 * Per-cover indicator that connects a cover indicator component with a drag-to-create component.
 * Awake resolves the drag component by ID and subscribes to the cover button's click and
 * pressure-touch events. Initialize activates the object, passes the cover data to both
 * components, names the GameObject after the data type ID and refreshes the tutorial highlight. A
 * click asks the cover building handler to create one cover, and a pressure touch asks it to
 * create all covers, in both cases only when IsCoverCreated is true.
 */
using UnityEngine;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    [RequireComponent(typeof(DynamicScreenComponent))]
    [RequireComponent(typeof(BuildingScreenCoverCoverIndicator))]
    public class BuildingScreenCoverUnitInfoIndicator : ScreenComponentBase
    {
        private const string TAG = "BuildingScreenCoverUnitInfoIndicator: ";

#pragma warning disable 162
        private const bool CheckForErrors = true;
#pragma warning restore 162
        
        
        /// <summary>
        /// Set in Awake. Initialize falls back to GetComponent when either of these is still null.
        /// </summary>
        private UnitCreationStartByDrag _UnitCreationStartByDrag = null;
        private BuildingScreenCoverCoverIndicator _CoverIndicator = null;
        
        
        [RequiredComponentID(typeof(UnitCreationStartByDrag))]
        [SerializeField]
        protected string _UnitCreationStartByDragComponentID = "unit_creation_start_by_drag";
        
        
        private void UpdateComponentsWithID()
        {
            _UnitCreationStartByDrag = NewComponentsWithID.GetRegisteredComponent<UnitCreationStartByDrag>(_UnitCreationStartByDragComponentID);
        }
        
        /// <summary>
        /// Reads through _CoverIndicator, so it is only usable after Awake or Initialize has
        /// assigned that field. FindUnitIndicator relies on it.
        /// </summary>
        public CoverDataHandlerBase CoverData
        {
            get { return _CoverIndicator.CoverData; }
        }
        
        
        public void Initialize(CoverDataHandlerBase coverDataHandler, UnitCreationStartByDragIndicatorParent unitCreationStartByDragIndicatorParent)
        {
            if (_CoverIndicator == null)
            {
                _CoverIndicator = this.GetComponent<BuildingScreenCoverCoverIndicator>();
            }
            
            if (_UnitCreationStartByDrag == null)
            {
                _UnitCreationStartByDrag = this.GetComponent<UnitCreationStartByDrag>();
            }
            
            gameObject.SetActive(true);
            
            // The cover indicator gets the data before the drag component is initialized and
            // before the tutorial button is updated.
            _CoverIndicator.SetData(coverDataHandler);
            // Gives the GameObject the cover's GameDataTypeID as its name, so instances can be
            // told apart in the hierarchy.
            gameObject.name = coverDataHandler.GameDataTypeID;

            _UnitCreationStartByDrag.Initialize(coverDataHandler, unitCreationStartByDragIndicatorParent);
            
            _CoverIndicator.UpdateTutorialImportantButton();
        }
        
        
        protected void Awake()
        {
            UpdateComponentsWithID();
            base.Awake();
            
            _CoverIndicator = this.GetComponent<BuildingScreenCoverCoverIndicator>();
            _CoverIndicator._OnCoverButtonClicked += OnCoverButtonClicked;
            _CoverIndicator._OnCoverButtonPressureTouchBegin += OnCoverButtonPressureTouchBegin;
        }
        
        /// <summary>
        /// Ignores the passed handler and acts on this indicator's own CoverData.
        /// </summary>
        private void OnCoverButtonPressureTouchBegin(CoverDataHandlerBase coverDataHandler)
        {
            if (CoverData.IsCoverCreated)
                GameData.Get().CoverBuildingDataHandler.CreateAllCovers(CoverData);
        }
        
        private void OnCoverButtonClicked(CoverDataHandlerBase coverDataHandler)
        {
            if (CoverData.IsCoverCreated)
                GameData.Get().CoverBuildingDataHandler.CreateCover(CoverData);
        }
    }
}
