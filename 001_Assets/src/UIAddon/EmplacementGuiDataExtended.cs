using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    /// <summary>
    /// Extended GUI data for an EmplacementDataHandler.
    /// </summary>
    public class EmplacementGuiDataExtended : EmplacementGuiData
    {
        #region Fields

        private const string TAG = "EmplacementGuiDataExtended: ";

        /// <summary>
        /// Next level label component ID. Text component will be received from this ID.
        /// </summary>
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Text), true)]
        protected string _NextLevelLabelComponentID = "next_level_label";

        /// <summary>
        /// Next level upgrade time component ID. Text component will be received from this ID.
        /// </summary>
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Text), true)]
        protected string _NextLevelUpgradeTimeComponentID = string.Empty;

        /// <summary>
        /// Description label component ID. Text component will be received from this ID.
        /// </summary>
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Text), true)]
        protected string _DescriptionLabelComponentID = "description_label";

        /// <summary>
        /// Big image component ID. Image component will be received from this ID.
        /// </summary>
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Image), true)]
        protected string _BigImageComponentID = string.Empty;

        /// <summary>
        /// Status description for locked emplacement.
        /// </summary>
        [SerializeField]
        private LocalisedString _LockedStatusDescription = new LocalisedString();

        /// <summary>
        /// Next level label component.
        /// </summary>
        private Text _NextlevelLabel = null;

        /// <summary>
        /// Next level upgrade time component.
        /// </summary>
        private Text _NextLevelUpgradeTime = null;

        /// <summary>
        /// Description label components.
        /// </summary>
        private List<Text> _DescriptionLabels = null;

        /// <summary>
        /// Big image components.
        /// </summary>
        private List<Image> _BigImages = null;

        #endregion

        #region Methods

        /// <summary>
        /// Next level and description labels are fetched without an empty-ID check, and RebuildGUI
        /// writes to them without null checks, so those IDs must resolve.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            _NextlevelLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_NextLevelLabelComponentID);

            if (!string.IsNullOrEmpty(_NextLevelUpgradeTimeComponentID))
            {
                _NextLevelUpgradeTime = NewComponentsWithID.GetRegisteredComponent<Text>(_NextLevelUpgradeTimeComponentID);
            }

            _DescriptionLabels = NewComponentsWithID.GetRegisteredComponents<Text>(_DescriptionLabelComponentID);

            if (!string.IsNullOrEmpty(_BigImageComponentID))
            {
                _BigImages = NewComponentsWithID.GetRegisteredComponents<Image>(_BigImageComponentID);
            }
        }

        #endregion

        #region EmplacementGuiData  Implementation

        protected override void RebuildGUI()
        {
            base.RebuildGUI();

            // Cached locally so the Data cast runs once per rebuild.
            EmplacementDataHandlerBase emplacementDataHandler = EmplacementDataHandler;
            if (emplacementDataHandler != null)
            {
                // Rebuild next level label.
                if (emplacementDataHandler.IsAtMaxLevel)
                {
                    // At max level the current level is repeated. For example, level 5 below max
                    // shows "6", and level 5 at max shows "5".
                    _NextlevelLabel.text = emplacementDataHandler.CurrentLevel.ToString();
                }
                else
                {
                    _NextlevelLabel.text = (emplacementDataHandler.CurrentLevel + 1).ToString();
                }

                // Rebuild big images.
                if (!_BigImages.IsEmptyOrNull())
                {
                    _BigImages.ForEach(img => img.sprite = emplacementDataHandler.BigImage);
                }

                // Rebuild description labels.
                string description = string.Empty;
                // For a locked emplacement the unlock level is the first format argument and the
                // name is the second.
                if (emplacementDataHandler.IsLocked())
                {
                    description = _LockedStatusDescription.Format(emplacementDataHandler.GetUnlockLevel(), emplacementDataHandler.EmplacementName);
                }
                else
                {
                    description = emplacementDataHandler.EmplacementDescription;
                }
                _DescriptionLabels.ForEach(l => l.text = description);

                // Rebuild next level upgrade time.
                if (_NextLevelUpgradeTime != null)
                {
                    // GetNextLevelEmplacementData is only called below max level. At max level the
                    // time text is blanked.
                    if (emplacementDataHandler.IsAtMaxLevel)
                    {
                        _NextLevelUpgradeTime.text = string.Empty;
                    }
                    else
                    {
                        _NextLevelUpgradeTime.text = GenericTimeFormatter.FormatStatic(emplacementDataHandler.GetNextLevelEmplacementData()._UpgradeTime);
                    }
                }
            }
        }


        #endregion

        #region ScreenComponentBase Implementation

        /// <summary>
        /// Each class hides its base's Awake and calls it explicitly. Their private
        /// UpdateComponentsWithID methods all run, the most derived first.
        /// </summary>
        protected void Awake()
        {
            UpdateComponentsWithID();

            base.Awake();
        }

        #endregion
    }
}
