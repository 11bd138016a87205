namespace Our.UI
{
    using UnityEngine;

    /// <summary>
    /// Building screen for the cannoneeres.
    /// </summary>
    public class BuildingScreenCannoneer : SoldierBuildingScreenBase
    {
        #region Private info
        private const string TAG = "BuildingScreenCannoneer: ";

        /// <summary>
        /// Set by the first instance to run Awake; Get returns null until then.
        /// </summary>
        private static BuildingScreenCannoneer _Instance;
        #endregion

        #region Properties
        /// <summary> Gets the soldier data. </summary>
        public override SoldierDataHandlerBase SoldierData
        {
            get { return GameData.Get().CannoneerDataHandler; }
        }

        /// <summary> Gets the military base building. </summary>
        public override MilitaryBaseBuilding MilitaryBaseBuilding
        {
            get { return MilitaryBaseBuildingCannoneer.Get(); }
        }
        #endregion

        /// <summary>
        /// Get class active instance.
        /// </summary>
        public static BuildingScreenCannoneer Get()
        {
            return _Instance;
        }

        /// <summary> Called when new componenets with id components are registering components. </summary>
        protected override void OnRegisterComponentsWithID()
        {
            // These overrides only forward to the base class and add no behaviour.
            base.OnRegisterComponentsWithID();
        }

        /// <summary> Rebuild GUI. </summary>
        protected override void RebuildGUI()
        {
            base.RebuildGUI();
        }

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void Awake()
        {
            // The first instance wins. Later duplicates log an error and return before base.Awake,
            // so they are never added to the building screen registry and their buttons are never
            // wired.
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }

            base.Awake();

        }
    }
} // namespace Our.UI
