/*
 * Base for a building info panel. It resolves its root, level text and description text by ID in
 * Awake. Open and Close set BuildingDataHandler and show or hide the root between the
 * OnBeforeDataChange and OnAfterDataChange hooks, so a subclass sees the old handler in the first
 * hook and the new one in the second. RebuildGUI writes the description and level only while a
 * handler is set, and neither Open nor Close calls it.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class MilitaryBaseBuildingInfoBase : MonoBehaviour
    {
        /// <summary>
        /// Generic Info Panel.
        /// To start using it:
        /// - Create an info panel:
        /// Create a panel with this script and add components with ids to info components.
        /// </summary>

        private const string TAG = "MilitaryBaseBuildingInfoBase: ";

        private const bool CheckForErrors = true;

        // Require this component to add and query required components in runtime
        // Info Parent - Panel root that will be activated/deactivated on Open/Close methods
        [RequiredComponentIDAttribute(typeof(Transform), true)]
        [SerializeField]
        protected string _InfoParentComponentID = "info_parent";

        [RequiredComponentIDAttribute(typeof(Text), true)]
        [FormerlySerializedAs("_LevelLabelComponentID")]
        [SerializeField]
        protected string _LevelTextComponentID = "level_text";

        [RequiredComponentIDAttribute(typeof(Text), true)]
        [SerializeField]
        protected string _DescriptionTextComponentID = "description_text";


        private Transform _InfoParent;
        private Text _LevelText;
        private Text _DescriptionText;
        private NewRequiredComponentsWithID _NewComponentsWithID;

        //NewComponentsWithID
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                // Created lazily, and added to the object if it is absent.
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }

                return _NewComponentsWithID;
            }
        }

        // Utilities
        private void UpdateComponentsWithID()
        {
            _InfoParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_InfoParentComponentID);
            _LevelText = NewComponentsWithID.GetRegisteredComponent<Text>(_LevelTextComponentID);
            _DescriptionText = NewComponentsWithID.GetRegisteredComponent<Text>(_DescriptionTextComponentID);
        }

        public BuildingDataHandlerBase BuildingDataHandler { get; private set; }

        public int GetIndicatedBuildingLevel()
        {
            // Clamps the level to at least 1, so level 0 displays as 1 and level 3 displays as 3.
            return Mathf.Max(1, BuildingDataHandler.BuildingLevel);
        }

        public void Open(BuildingDataHandlerBase buildingDataHandler)
        {
            // The hook runs while the previous handler is still assigned.
            OnBeforeDataChange();

            BuildingDataHandler = buildingDataHandler;
            _InfoParent.gameObject.SetActive(true);

            OnAfterDataChange();
        }

        public void Close()
        {
            OnBeforeDataChange();

            // Clearing the handler makes any later RebuildGUI call leave the texts untouched.
            BuildingDataHandler = null;
            _InfoParent.gameObject.SetActive(false);

            OnAfterDataChange();
        }

        public virtual void RebuildGUI()
        {
            if (BuildingDataHandler != null)
            {
                _DescriptionText.text = BuildingDataHandler.BuildingInfoDescription;
                _LevelText.text = GetIndicatedBuildingLevel().ToString();
            }
        }

        #region Unity Callbacks
        protected void Awake()
        {
            // Open and Close depend on _InfoParent being resolved here.
            UpdateComponentsWithID();
        }
        #endregion

        protected virtual void OnBeforeDataChange()
        {
        }

        protected virtual void OnAfterDataChange()
        {
        }
    }
}
