/*
 * Shows the signed difference between a cover's current properties and a candidate set for max
 * health, armor and, optionally, command point cost. ShowPropertyChange computes each difference
 * as new minus current, and ClearPropertyChange passes zero for every label.
 * FormatModifierProperty blanks the label on zero, prefixes a plus and applies the positive color
 * on a gain, and applies the negative color on a loss. The command points label is looked up only
 * when its ID is set, and its ID is empty by default.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class CoverPropertyChangeIndicatorUI : ScreenComponentBase
    {
        private const string TAG = "CoverPropertyChangeIndicatorUI: ";

        #pragma warning disable 162
        private const bool CheckForErrors = true;
        #pragma warning restore 162
        
        
        /// <summary>
        /// Resolved in Awake. The command points label stays null unless its component ID is filled
        /// in.
        /// </summary>
        private Text _MaxHealthValueChangeLabel = null;
        private Text _DamageReductionValueChangeLabel = null;
        private Text _CommandPointsValueChangeText = null;
        
        
        /// <summary>
        /// Supplies the positive and negative colors used for the deltas.
        /// </summary>
        [AssetReferenceWithCreateButton]
        [SerializeField]
        private BuildingScreenData _BuildingScreenData = null;
        
        
        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        protected string _MaxHealthValueChangeLabelComponentID = "max_health_value_change_label";
        [RequiredComponentID(typeof(Text))]
        [SerializeField]
        protected string _DamageReductionValueChangeLabelComponentID = "damage_reduction_value_change_label";
        /// <summary>
        /// Empty by default, so the command points delta is skipped unless an ID is assigned.
        /// </summary>
        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        protected string _CommandPointsValueChangeTextComponentID = string.Empty;
        
        
        private void UpdateComponentsWithID()
        {
            _MaxHealthValueChangeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_MaxHealthValueChangeLabelComponentID);
            _DamageReductionValueChangeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_DamageReductionValueChangeLabelComponentID);
            
            if (!_CommandPointsValueChangeTextComponentID.IsEmptyOrNull())
                _CommandPointsValueChangeText = NewComponentsWithID.GetRegisteredComponent<Text>(_CommandPointsValueChangeTextComponentID);
        }
        
        
        /// <summary>
        /// Each delta is the new value minus the current one. For example, current health 100 and
        /// new health 120 shows "+20", and armor going from 5 to 3 shows "-2".
        /// </summary>
        public void ShowPropertyChange(CoverDataHandlerBase coverDataHandler, CoverDataHandlerBase.CoverProperties newLevelData)
        {
            var currentCoverProperties = coverDataHandler.CurrentPlayerCoverProperties;

            FormatModifierProperty(newLevelData._MaxHealth - currentCoverProperties._MaxHealth, _MaxHealthValueChangeLabel);
            FormatModifierProperty(newLevelData._Armor - currentCoverProperties._Armor, _DamageReductionValueChangeLabel);
            
            if (_CommandPointsValueChangeText != null)
                FormatModifierProperty(newLevelData._CommandPointsCost - currentCoverProperties._CommandPointsCost, _CommandPointsValueChangeText);
		}
        
        /// <summary>
        /// Passing zero empties every label through FormatModifierProperty.
        /// </summary>
        public void ClearPropertyChange()
        {
            FormatModifierProperty(0, _MaxHealthValueChangeLabel);
            FormatModifierProperty(0, _DamageReductionValueChangeLabel);
            
            if (_CommandPointsValueChangeText != null)
                FormatModifierProperty(0, _CommandPointsValueChangeText);
		}
        
        /// <summary>
        /// The integer differences are widened to float here.
        /// </summary>
        protected void FormatModifierProperty(float propertyChange, Text propertyChangeLabel)
        {
            if (propertyChange == 0)
            {
                // On zero only the text is cleared, and the label keeps its previous color.
                propertyChangeLabel.text = string.Empty;                
            }
            else if (propertyChange > 0)
            {
                propertyChangeLabel.text = "+{0}".Format_(propertyChange);
                propertyChangeLabel.color = _BuildingScreenData._PositivePropertyValueChangeColor;
            }
            else if (propertyChange < 0)
            {
                // A negative number already prints its own minus sign, so no prefix is added.
                propertyChangeLabel.text = "{0}".Format_(propertyChange);
                propertyChangeLabel.color = _BuildingScreenData._NegativePropertyValueChangeColor;
            }
        }

        protected void Awake()
        {
            // Labels are resolved before base.Awake runs.
            UpdateComponentsWithID();
            base.Awake();
        }
    }
}
