/*
 * Arsenal building screen that keeps a single static instance and supplies the arsenal's data
 * handler and military base building to the shared building-screen base. Get returns whatever
 * Awake stored, so it is null until the first instance has woken.
 */
using UnityEngine;

namespace Our.UI
{
    public class BuildingScreenArsenal : BuildingScreenBase
    {
        private const string TAG = "BuildingScreenArsenal: ";

        private static BuildingScreenArsenal _Instance;

        public BuildingScreenArsenal()
        {
        }

        #region Private methods

        private void UpdateComponentsWithID()
        {
        }

        #endregion

        #region Properties

        protected ArsenalBuildingDataHandler ArsenalBuildingData { get { return GameData.Get().ArsenalBuildingDataHandler; } }
        /// <summary>
        /// Data handler used to get upgrade information.
        /// </summary>
        public override BuildingDataHandlerBase BuildingDataBase { get { return ArsenalBuildingData; } }
        public override MilitaryBaseBuilding MilitaryBaseBuilding { get { return MilitaryBaseBuildingArsenal.Get(); } }

        #endregion

        #region Methods

        public static BuildingScreenArsenal Get()
        {
            return _Instance;
        }

        #endregion

        #region MonoBehaviour

        protected override void Awake()
        {
            // A second instance logs an error and returns before base.Awake, so its base setup is
            // skipped and the first instance keeps the static slot.
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }

            UpdateComponentsWithID();

            base.Awake();
        }

        #endregion
    }
}
