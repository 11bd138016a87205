/*
 * Keeps one unit-info indicator per cover data handler under a parent transform, in the same order
 * as CoverDataHandlerHelper.CoverDataHandlerList. Awake resolves the parent by component ID and
 * caches the drag parent, and Start then builds the instances. While the screen is visible it
 * listens for level changes on every cover's building handler and rebuilds when a building reaches
 * its first level. The serialized list is compacted and grown as needed, with existing instances
 * reused. FindUnitIndicator maps a cover data object back to its indicator.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our.UI
{
    public class BuildingScreenCoverUnitInfo : ScreenComponentBase
    {
        private const string TAG = "BuildingScreenCoverUnitInfo: ";
        
        
        /// <summary>
        /// Resolved by ID in Awake, so UpdateIndicatorInstances must not run before Awake has set
        /// it.
        /// </summary>
        private Transform _UnitInfoIndicatorParent = null;
        
        [SerializeField]
        private BuildingScreenCoverUnitInfoIndicator _UnitInfoIndicatorPrefab = null;
        
        
        [SerializeField]
        [RequiredComponentID(typeof(Transform))]
        private string _UnitInfoIndicatorParentComponentID = "unit_info_indicator_parent";
        
        /// <summary>
        /// Serialized but hidden, so instances created through the context menu stay referenced by
        /// this component.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private List<BuildingScreenCoverUnitInfoIndicator> _UnitInfoIndicators = new List<BuildingScreenCoverUnitInfoIndicator>();
        
        /// <summary>
        /// Taken from this same GameObject in Awake and handed to every indicator's Initialize.
        /// </summary>
        public UnitCreationStartByDragIndicatorParent UnitCreationStartByDragIndicatorParent { get; private set; }


        protected void UpdateComponentsWithID()
        {
            _UnitInfoIndicatorParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_UnitInfoIndicatorParentComponentID);
        }
        
        /// <summary>
        /// Null entries are stripped first so that list index i lines up with handler i. Indicators
        /// beyond the handler count are left as they are.
        /// </summary>
        [ContextMenu("Update Indicator Instances")]
        public void UpdateIndicatorInstances()
        {
            while (_UnitInfoIndicators.Remove(null));

            var coverDataHandlers = CoverDataHandlerHelper.CoverDataHandlerList;
            
            for (int i = 0; i < coverDataHandlers.Length; i++)
            {
                var coverDataHandler = coverDataHandlers[i];
                
                // After compaction the count only grows one step per pass, so Insert at i acts as
                // an append. For example, with 3 handlers and 1 existing indicator, i=0 reuses it
                // and i=1 and i=2 each create one.
                if (_UnitInfoIndicators.Count <= i)
                {
                    var coverInfoIndicatorGameObject = OurPrefabUtils.Instatiate(_UnitInfoIndicatorPrefab.gameObject) as GameObject;
                    var coverInfoIndicator = coverInfoIndicatorGameObject.GetOrAddComponent<BuildingScreenCoverUnitInfoIndicator>();
                    _UnitInfoIndicators.Insert(i, coverInfoIndicator);
                }

                var coverUnitInfoIndicator = _UnitInfoIndicators[i];

                // Passing false keeps the prefab's local layout, and the sibling index keeps the
                // on-screen order equal to the handler order.
                coverUnitInfoIndicator.transform.SetParent(_UnitInfoIndicatorParent, false);
                coverUnitInfoIndicator.transform.SetSiblingIndex(i);
                // Initialize also activates the indicator's GameObject.
                coverUnitInfoIndicator.Initialize(coverDataHandler, UnitCreationStartByDragIndicatorParent);
            }
        }
        
        /// <summary>
        /// Compares each indicator's CoverData by reference and returns the first match, or null
        /// when none matches.
        /// </summary>
        public BuildingScreenCoverUnitInfoIndicator FindUnitIndicator(CoverDataHandlerBase coverData)
        {
            return _UnitInfoIndicators.Find(i => i.CoverData == coverData);
        }


        protected void Awake()
        {
            base.Awake();
            UpdateComponentsWithID();
            UnitCreationStartByDragIndicatorParent = this.GetComponent<UnitCreationStartByDragIndicatorParent>();
        }

        protected void Start()
        {
            base.Start();
            UpdateIndicatorInstances();
        }
        
        
        protected override void OnScreenBecameVisible()
        {
            base.OnScreenBecameVisible();

            var coverDataHandlers = CoverDataHandlerHelper.CoverDataHandlerList;

            for (int i = 0; i < coverDataHandlers.Length; i++)
            {
                var coverDataHandler = coverDataHandlers[i];
                // Each subscription made here is removed in OnScreenBecameInvisible over the same
                // handler list, so the two must stay paired.
                coverDataHandler.CoverBuildingHandler._OnBuildingLevelChanged += OnCoverBuildingLevelChanged;
            }
            
            RebuildGUI();
        }
        
        protected override void OnScreenBecameInvisible()
        {
            base.OnScreenBecameInvisible();
 
            var coverDataHandlers = CoverDataHandlerHelper.CoverDataHandlerList;

            for (int i = 0; i < coverDataHandlers.Length; i++)
            {
                var coverDataHandler = coverDataHandlers[i];
                coverDataHandler.CoverBuildingHandler._OnBuildingLevelChanged -= OnCoverBuildingLevelChanged;
            }
        }
        
        
        protected void RebuildGUI()
        {
            UpdateIndicatorInstances();
        }
        
        
        private void OnCoverBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            // A rebuild happens only when a cover's building goes up from a level below 1, for
            // example 0 to 1. A 1 to 2 change leaves the indicators alone.
            if (oldBuildingLevel < 1) 
            {
                RebuildGUI();
            }
        }
    }
}
