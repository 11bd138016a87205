/*
 * Adds a next-level label and description labels to the commander ability display. After the base
 * RebuildGUI fills the common parts, it writes the next level number. It then writes either the
 * ability description or, for a locked ability, a localised locked message built from the unlock
 * level and the ability name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class CommanderAbilityGuiDataExtended : CommanderAbilityGuiData
    {
        private const string TAG = "CommanderAbilityGuiDataExtended: ";

        #region Inspector variables (private) -------------------------------------------

        [SerializeField] [RequiredComponentID(typeof(UnityEngine.UI.Text), ComponentIDAttribute.Options.OptionOptional)]
        protected string _NextLevelLabelComponentID = "next_level_label";

        [SerializeField] [RequiredComponentID(typeof(UnityEngine.UI.Text), ComponentIDAttribute.Options.OptionOptional)]
        protected string _DescriptionLabelComponentID = "description_label";

        [SerializeField]
        private LocalisedString _LockedStatusDescription = new LocalisedString();


        // Internal use only
        private Text _NextlevelLabel;
        private List<Text> _DescriptionLabels;

        #endregion


        #region Public Interface

        private void UpdateComponentsWithID()
        {
            // These lookups run even for empty IDs, and RebuildGUI writes to both results without
            // null checks, so both IDs must resolve to registered components.
            _NextlevelLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_NextLevelLabelComponentID);
            _DescriptionLabels = NewComponentsWithID.GetRegisteredComponents<Text>(_DescriptionLabelComponentID);
        }

        protected override void RebuildGUI()
        {
            base.RebuildGUI();
            var data = this.CommanderAbilityDataHandler;
            if (data != null)
            {
                // At max level the current level is shown instead of the next one. For example,
                // level 4 below the cap shows 5, and level 5 at the cap also shows 5.
                if (data.IsAtMaxLevel)
                {
                    this._NextlevelLabel.text = data.CurrentLevel.ToString();
                }
                else
                {
                    this._NextlevelLabel.text = (data.CurrentLevel + 1).ToString();
                }

                // Ability description
                var description = String.Empty;
                
                if (data.IsLocked())
                {
                    // The localised text is formatted with the unlock level as the first argument
                    // and the ability name as the second.
                    description = _LockedStatusDescription.Format(data.GetUnlockLevel(), data.AbilityName);
                }
                else
                {
                    description = data.AbilityDescription;
                }
 
                _DescriptionLabels.ForEach(l => l.text = description);
            }
        }

        #region Class Functions

        protected void Awake()
        {
            // Binds this class's components; base.Awake then runs CommanderAbilityGuiData.Awake,
            // which binds its own.
            UpdateComponentsWithID();
            base.Awake();
        }

        #endregion

		#endregion
    }
}
