/*
 * Ties the arsenal building on the base map to GameData's arsenal data handler and keeps the first
 * instance as the singleton returned by Get(). The enter button opens the arsenal screen, and the
 * info button opens the shared info screen with this building and its data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Our.UI
{
    public class MilitaryBaseBuildingArsenal : MilitaryBaseBuilding
    {
        private const string TAG = "MilitaryBaseBuildingArsenal: ";

        // Static singleton property
        private static MilitaryBaseBuildingArsenal _Instance;

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <returns>The instance.</returns>
        public static MilitaryBaseBuildingArsenal Get()
        {
            // Null until an instance's Awake has run.
            return _Instance;
        }

        public override BuildingDataHandlerBase BaseBuildingData
        {
            get
            {
                return GameData.Get().ArsenalBuildingDataHandler;
            }
        }

        protected override void OnEnterButtonClicked()
        {
            BuildingScreenArsenal.Get().OpenScreen();
        }

        protected override void OnInfoButtonClicked()
        {
            MilitaryBaseBuildingInfoScreen.Get().OpenScreen(this, BaseBuildingData);
        }

        protected override void Awake()
        {
            if (_Instance == null)
                _Instance = this;
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                // A duplicate stops here, so base.Awake() runs only on the first instance.
                return;
            }

            base.Awake();
        }
    }
}
