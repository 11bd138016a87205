/*
 * Shows the hospital building's injured-soldiers indicator only while the hospital is built and
 * CalcInjuredNotHealedSoldiersCount is above zero, and opens the hospital screen when it is
 * clicked. Start resolves the indicator Transform by its registered component ID, subscribes to
 * the hospital's healing event and to each soldier data handler's injured-count and building-level
 * events, then sets the initial state; OnDestroy removes the same subscriptions. Every event
 * handler ignores its arguments and recomputes visibility from GameData.
 */
using UnityEngine;

namespace Our
{
    public class HospitalBuildingInjuredSoldiersIndicator : MonoBehaviour
    {
        // ******************** EXPOSED SERIALIZABLE MEMBERS ********************

        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Transform), true)]
        private string _InjuredSoldiersIndicatorParentComponentID = "injured_soldiers_indicator_parent";



        // ******************** PROTECTED AND PRIVATE MEMBERS ********************

        private const string TAG = "HospitalBuildingInjuredSoldiersIndicator: ";

        /// <summary>
        /// Set in Start from the component registry; UpdateIndicator dereferences it, so it must
        /// not run before Start.
        /// </summary>
        private Transform _InjuredSoldiersIndicatorParent;

        private NewRequiredComponentsWithID _NewComponentsWithID;

        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                // Fetches the registry component on this object once, adding it if absent, and
                // caches it.
                if (_NewComponentsWithID == null) { _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>(); }

                return _NewComponentsWithID;
            }
        }



        // ******************** PRIVATE AND PROTECTED METHODS ********************

        private void UpdateComponentsWithID()
        {
            _InjuredSoldiersIndicatorParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_InjuredSoldiersIndicatorParentComponentID);
        }

        // ******************** EVENT HANDLERS ********************

        public void OnClickedOnIndicator()
        {
            Our.UI.BuildingScreenHospital.Get().OpenScreen();
        }



        // ******************** MONO OVERRIDES ********************
        
        protected void Start()
        {
            // Must come before UpdateIndicator at the end of Start, which needs the resolved
            // parent.
            UpdateComponentsWithID();

            GameData gameData = GameData.Get();

            // SUBSCRIBE FOR DATA HANDLER EVNTS
            {
                gameData.HospitalDataHandler._OnSoldierStartHealing += OnSoldierStartedHealing;
                // Covers the handlers GameData reports at Start; a level change on any of their
                // buildings also triggers a recompute.
                for (int i = 0; i < gameData.GetSoldierDataHandlersCount(); i++)
                {
                    SoldierDataHandlerBase dataHandler = gameData.GetSoldierDataHandler(i);
                    dataHandler._OnInjuredSoldiersCountChanged += OnInjuredSoldiersCountChanged;
                    dataHandler.BuildingDataHandler._OnBuildingLevelChanged += OnBuildingLevelChanged;
                }
            }

            UpdateIndicator();
        }

        protected void OnDestroy()
        {
            GameData gameData = GameData.Get();

            // UNSUBSCRIBE FOR DATA HANDLER EVNTS
            {
                // Mirrors Start one for one so GameData's handlers stop holding delegates to this
                // destroyed component.
                gameData.HospitalDataHandler._OnSoldierStartHealing -= OnSoldierStartedHealing;
                for (int i = 0; i < gameData.GetSoldierDataHandlersCount(); i++)
                {
                    SoldierDataHandlerBase dataHandler = gameData.GetSoldierDataHandler(i);
                    dataHandler._OnInjuredSoldiersCountChanged -= OnInjuredSoldiersCountChanged;
                    dataHandler.BuildingDataHandler._OnBuildingLevelChanged -= OnBuildingLevelChanged;
                }
            }
        }



        // ******************** PRIVATE METHODS ********************

        private void UpdateIndicator()
        {
            HospitalBuildingDataHandler hospitalDataHandler = GameData.Get().HospitalDataHandler;
            // Example: a built hospital with 2 such soldiers shows the indicator; an unbuilt one
            // hides it whatever the count, and && skips computing the count then.
            bool displayIndicator = hospitalDataHandler.IsBuildingBuilt && (hospitalDataHandler.CalcInjuredNotHealedSoldiersCount() > 0);
            _InjuredSoldiersIndicatorParent.gameObject.SetActive(displayIndicator);
        }



        // ******************** DATA HANDLERS EVENT HANDLERS ********************

        private void OnSoldierStartedHealing(int bedIndex, string soldierGameDataTypeID)
        {
            UpdateIndicator();
        }
        
        private void OnInjuredSoldiersCountChanged(int newInjuredSoldiersCount)
        {
            UpdateIndicator();
        }
        
        private void OnBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            UpdateIndicator();
        }
    }
}
