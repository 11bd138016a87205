/*
 * Runs the building screen for the cover building. It binds an optional capacity text and fills it
 * from the cover data handler on each rebuild. While the screen is visible, it listens to that
 * handler's created-covers-count event. It keeps a static reference to the first instance created
 * so other code can reach the screen through Get. Overrides give the base screen the cover
 * building data and the cover military base building.
 */
using UnityEngine;

namespace Our.UI
{
    public class BuildingScreenCover : BuildingScreenBase
    {
        private const string TAG = "BuildingScreenCover: ";

        /// <summary>
        /// Set by the first instance whose Awake runs; later instances do not overwrite it.
        /// </summary>
        private static BuildingScreenCover _Instance;

        #region Inspector variables (protected) -------------------------------------

        [RequiredComponentID(typeof(UnityEngine.UI.Text), ComponentIDAttribute.Options.OptionOptional)]
        [SerializeField]
        protected string _CapacityTextComponentID = "capacity_text";


        #region Internal use only

        private UnityEngine.UI.Text _CapacityText;

        #endregion

        #endregion

        #region Public Interface

        /// <summary>
        /// Looks up the capacity text by its component ID. The field stays null when nothing is
        /// registered under that ID, and RebuildGUI checks for that case.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            _CapacityText = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Text>(_CapacityTextComponentID);
        }

		public override BuildingDataHandlerBase BuildingDataBase
		{
			get
			{
				return GameData.Get().CoverBuildingDataHandler;
			}
		}


        public CoverInstituteBuildingDataHandler CoverBuildingData
        {
            get
            {
                // The as cast yields null rather than throwing when the handler from GameData is
                // of another type.
                return this.BuildingDataBase as CoverInstituteBuildingDataHandler;
            }
        }

		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get
			{
                return MilitaryBaseBuildingCover.Get();
			}
		}
        public static BuildingScreenCover Get()
        {
            return _Instance;
        }

        #region ScreenComponent Members

        protected override void OnBecameVisible()
        {
            base.OnBecameVisible();
            // The subscription is added here and removed in OnBecameInvisible, so the handler is
            // attached only while the screen is visible and is not added twice across show and
            // hide cycles.
            GameData.Get().CoverBuildingDataHandler._OnCreatedCoversCountChanged += OnCreatedCoversCountChanged;
        }

        protected override void OnBecameInvisible()
        {
            base.OnBecameInvisible();
            GameData.Get().CoverBuildingDataHandler._OnCreatedCoversCountChanged -= OnCreatedCoversCountChanged;
        }

        protected override void RebuildGUI()
        {
            base.RebuildGUI();
            if (_CapacityText != null)
            {
                _CapacityText.text = CoverBuildingData.GetCurrentPlayerCreatingCoverSlotsCount().ToString();
            }
        }

        #endregion

        #region Class Functions

        protected override void Awake()
        {
            UpdateComponentsWithID();
            // Only the first instance registers itself. A second instance logs an error and
            // returns before base.Awake, so its base setup does not run.
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError("BuildingScreenCover: Instance already exists on GameObject: " + gameObject.name);
                return;
            }

            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected void OnCreatedCoversCountChanged(CoverDataHandlerBase coverDataHandler, int newCoverCount, int oldCoverCount)
        {
        }

        #endregion
        #endregion


        private void Debug_DestroyCovers()
        {
        }
    }
}
