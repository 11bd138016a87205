/*
 * Info popup button that switches between two popup data sets and two anchor transforms, depending
 * on whether elite status is unlocked in the skill tree. Awake resolves both anchors by ID, runs
 * the base setup that wires the click handler, and then gets the skill tree data from the nearest
 * parent implementing IComponentWithGameDataWithSkillTree. The overridden InfoPopupData and
 * TargetTransform re-read the unlock flag on every access, so each click uses the state at that
 * moment.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using Our.UI;

namespace Our.UI
{
    /// <summary>
    /// Info popup button (elite status version).
    /// </summary>
    public class InfoPopupButtonEliteStatus : InfoPopupButtonGeneralBase
    {
        #region Member variables

        /// <summary>
        /// Tag for use in debug messages.
        /// </summary>
        private const string TAG = "InfoPopupButtonEliteStatus: ";

        [SerializeField]
        [RequiredComponentID(typeof(RectTransform), true)]
        protected string _StandardStatusTargetTransformComponentID = "standard_info_popup_target_transform";
        private RectTransform _StandardStatusTargetTransform;

        [SerializeField]
        [RequiredComponentID(typeof(RectTransform), true)]
        protected string _EliteStatusTargetTransformComponentID = "elite_info_popup_target_transform";
        private RectTransform _EliteStatusTargetTransform;

        /// <summary>
        /// FormerlySerializedAs keeps values saved under the earlier field name loaded into this
        /// field.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("_InfoPopupData")]
        private InfoPopupGuiDataEliteStatus.EliteStatusData _StandardStatusData = new InfoPopupGuiDataEliteStatus.EliteStatusData();

        [SerializeField]
        private InfoPopupGuiDataEliteStatus.EliteStatusData _EliteStatusData = new InfoPopupGuiDataEliteStatus.EliteStatusData();

        /// <summary>
        /// Found in Awake through the parent hierarchy. If it stays null, both selectors below fall
        /// back.
        /// </summary>
        private IGameDataWithSkillTree _GameDataWithSkillTree;

        #endregion Member variables

        #region Class methods

        #region Components with ID

        /// <summary>
        /// Updates the components with ID.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            // Mandatory components.
            _StandardStatusTargetTransform = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_StandardStatusTargetTransformComponentID);
            _EliteStatusTargetTransform = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_EliteStatusTargetTransformComponentID);
        }

        #endregion Components with ID

        protected override InfoPopupGuiDataBase.DataBase InfoPopupData
        {
            get { return GetCurrentStatusData(); }
        }

        protected override RectTransform TargetTransform
        {
            get { return GetCurrentTargetRectTransform(); }
        }

        /// <summary>
        /// Returns the elite data when elite status is unlocked and the standard data otherwise.
        /// Returns null when no skill tree data was found.
        /// </summary>
        protected InfoPopupGuiDataEliteStatus.EliteStatusData GetCurrentStatusData()
        {
            InfoPopupGuiDataEliteStatus.EliteStatusData resultStatus = null;
            if (_GameDataWithSkillTree != null)
            {
                if (_GameDataWithSkillTree.SkillTree.EliteStatusUnlocked)
                {
                    resultStatus = _EliteStatusData;
                }
                else
                {
                    resultStatus = _StandardStatusData;
                }
            }

            return resultStatus;
        }

        /// <summary>
        /// Starts from the base anchor, so without skill tree data the popup opens at the default
        /// target transform.
        /// </summary>
        protected RectTransform GetCurrentTargetRectTransform()
        {
            RectTransform resultRectTransform = base.TargetTransform;

            if (_GameDataWithSkillTree != null)
            {
                if (_GameDataWithSkillTree.SkillTree.EliteStatusUnlocked)
                {
                    resultRectTransform = _EliteStatusTargetTransform;
                }
                else
                {
                    resultRectTransform = _StandardStatusTargetTransform;
                }
            }

            return resultRectTransform;
        }

        #region MonoBehaviour

        /// <summary>
        /// Hides the base Awake, so the base version is called explicitly. This class's anchors are
        /// resolved first, and the skill tree lookup comes after the base has wired the click
        /// listener.
        /// </summary>
        protected void Awake()
        {
            UpdateComponentsWithID();

            base.Awake();

            if (_GameDataWithSkillTree == null)
            {
                IComponentWithGameDataWithSkillTree componentWithGameDataWithSkillTree = GetComponentInParent<IComponentWithGameDataWithSkillTree>();
                if (componentWithGameDataWithSkillTree != null)
                {
                    _GameDataWithSkillTree = componentWithGameDataWithSkillTree.GameDataWithSkillTree;
                }
            }

            if (_GameDataWithSkillTree == null)
            {
                // The game object is passed as log context so the faulty object can be selected
                // from the console.
                Debug.LogError(TAG + "There is no data handler available!", gameObject);
            }
        }

        #endregion MonoBehaviour

        #endregion Class methods

    }
}
