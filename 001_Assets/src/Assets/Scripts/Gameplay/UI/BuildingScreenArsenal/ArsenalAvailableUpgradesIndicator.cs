/*
 * Shows or hides an available-upgrades marker according to whether the arsenal data handler says
 * an ability upgrade can start. Start fetches the marker transform by registered ID, subscribes to
 * the arsenal's level-change event and to each commander ability's level and upgrade-start events,
 * then sets the initial visibility; OnDestroy removes the same subscriptions. Every event simply
 * re-evaluates visibility.
 */
using UnityEngine;

namespace Our
{    
    public class ArsenalAvailableUpgradesIndicator: MonoBehaviour 
    {
        private const string TAG = "ArsenalAvailableUpgradesIndicator: ";

        /// <summary>
        /// The ID names the Transform registered on this object's NewRequiredComponentsWithID
        /// component.
        /// </summary>
        [RequiredComponentID(typeof(Transform), isReadOnly: true)]
        [SerializeField] private string _AvailableUpgradesIndicatorComponentID = "available_upgrades_indicator";
        private Transform _AvailableUpgradesIndicator;

        private NewRequiredComponentsWithID _NewComponentsWithID;
        
        /// <summary>
        /// Gets or adds the registry component on first access and caches it.
        /// </summary>
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }
                return _NewComponentsWithID;
            }
        }

        private void UpdateComponentsWithID()
        {
            _AvailableUpgradesIndicator = NewComponentsWithID.GetRegisteredComponent<Transform>(_AvailableUpgradesIndicatorComponentID);
        }

        public void OnClickedOnIndicator()
        {
            UI.BuildingScreenArsenal.Get().OpenScreen();
        }

        protected void Start()
        {
            UpdateComponentsWithID();

            ArsenalBuildingDataHandler arsenalDataHandler = GameData.Get().ArsenalBuildingDataHandler;

            arsenalDataHandler._OnBuildingLevelChanged += OnArsenalBuildingLevelChanged;
            ArrayWrapperBase<CommanderAbilityDataHandler> commanderAbilityDataHandlers = arsenalDataHandler.CommanderAbilityDataHandlers;
            // Subscriptions cover only the handlers present at Start; handlers added to the
            // collection later are not tracked.
            for (int i = 0; i < commanderAbilityDataHandlers.Count; i++)
            {
                CommanderAbilityDataHandler commanderAbilityDataHandler = commanderAbilityDataHandlers[i];
                commanderAbilityDataHandler._OnAbilityLevelChanged += OnAbilityLevelChanged;
                commanderAbilityDataHandler._OnAbilityStartedUpgrade += OnAbilityStartedUpgrade;
            }

            // Runs after the lookup above, since UpdateIndicator dereferences
            // _AvailableUpgradesIndicator.
            UpdateIndicator();
        }

        protected void OnDestroy()
        {
            ArsenalBuildingDataHandler arsenalDataHandler = GameData.Get().ArsenalBuildingDataHandler;

            // The collection is read again here, so it must still hold the handlers from Start for
            // every subscription to be removed.
            arsenalDataHandler._OnBuildingLevelChanged -= OnArsenalBuildingLevelChanged;
            ArrayWrapperBase<CommanderAbilityDataHandler> commanderAbilityDataHandlers = arsenalDataHandler.CommanderAbilityDataHandlers;
            for (int i = 0; i < commanderAbilityDataHandlers.Count; i++)
            {
                CommanderAbilityDataHandler commanderAbilityDataHandler = commanderAbilityDataHandlers[i];
                commanderAbilityDataHandler._OnAbilityLevelChanged -= OnAbilityLevelChanged;
                commanderAbilityDataHandler._OnAbilityStartedUpgrade -= OnAbilityStartedUpgrade;
            }
        }

        private void UpdateIndicator()
        {
            ArsenalBuildingDataHandler arsenalDataHandler = GameData.Get().ArsenalBuildingDataHandler;

            bool showIndicator = arsenalDataHandler.CanStartAbilityUpgrade();
            // Event arguments are ignored, so every callback recomputes visibility from current
            // data.
            _AvailableUpgradesIndicator.gameObject.SetActive(showIndicator);
        }

        private void OnArsenalBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            UpdateIndicator();
        }

        private void OnAbilityLevelChanged(int newLevel, int oldLevel)
        {
            UpdateIndicator();
        }

        private void OnAbilityStartedUpgrade()
        {
            UpdateIndicator();
        }
    }
}
