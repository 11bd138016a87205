/*
 * Shows how six soldier properties would change, as signed and colored labels: health, damage,
 * armor, movement speed, maximum range and command point cost. Awake resolves the six Text labels
 * by their component IDs before base setup. ShowPropertyChange subtracts the soldier's current
 * properties from a given set and passes each difference to FormatModifierProperty, which sets the
 * text and takes the color from the building screen data. ClearPropertyChange empties every label.
 */
using UnityEngine;
using Our.UI;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class SoldierPropertyChangeIndicatorUI : ScreenComponentBase
    {
        private const string TAG = "SoldierPropertyChangeIndicatorUI: ";
        private const bool CheckForErrors = true;
        
        #region Screen components

        private Text _HealthValueChangeLabel;
        
        private Text _DamageValueChangeLabel;

        private Text _ArmorValueChangeLabel;
        
        private Text _MovementSpeedValueChangeLabel;

        private Text _RangeValueChangeLabel;

        private Text _CommandPointsValueChangeLabel;

        #endregion

        #region Data 

        [SerializeField]
        [AssetReferenceWithCreateButton]
        private BuildingScreenData _BuildingScreenData;

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _HealthValueChangeLabelComponentID = "health_value_change_label";

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _DamageValueChangeLabelComponentID = "damage_value_change_label";

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _ArmorValueChangeLabelComponentID = "armor_value_change_label";

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _MovementSpeedValueChangeLabelComponentID = "movement_speed_value_change_label";

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _RangeValueChangeLabelComponentID = "range_value_change_label";

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _CommandPointsValueChangeLabelComponentID = "command_points_value_change_label";


        #endregion
        
        #region Unity UI screen logic methods

        /// <summary>
        /// Each label is looked up once by its ID, so every ID field must match a component
        /// registered under that name.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            _HealthValueChangeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_HealthValueChangeLabelComponentID);
            _DamageValueChangeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_DamageValueChangeLabelComponentID);  
            _ArmorValueChangeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_ArmorValueChangeLabelComponentID);
            _MovementSpeedValueChangeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_MovementSpeedValueChangeLabelComponentID);
            _RangeValueChangeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_RangeValueChangeLabelComponentID);
            _CommandPointsValueChangeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_CommandPointsValueChangeLabelComponentID);
        }

        public void ShowPropertyChange(SoldierDataHandlerBase soldierData, SoldierDataHandlerBase.SoldierProperties newProperties)
        {
            // Each difference is the new value minus the current one, so a positive result is an
            // increase: a current health of 100 and a new health of 120 shows +20 in the positive
            // color.
            var curentProperties = soldierData.CurrentSoldierProperties;
            
            // Display new properties
            FormatModifierProperty(newProperties._Health - curentProperties._Health, _HealthValueChangeLabel);
            FormatModifierProperty(newProperties._Damage - curentProperties._Damage, _DamageValueChangeLabel);
            FormatModifierProperty(newProperties._Armor - curentProperties._Armor, _ArmorValueChangeLabel);
            FormatModifierProperty(newProperties._MovementSpeed - curentProperties._MovementSpeed, _MovementSpeedValueChangeLabel);
            // Range is compared only through the MaxRange of the damage-over-distance data.
            FormatModifierProperty(newProperties._DamageOverDistance.MaxRange - curentProperties._DamageOverDistance.MaxRange, _RangeValueChangeLabel);
            FormatModifierProperty(newProperties._CommandPointsCost - curentProperties._CommandPointsCost, _CommandPointsValueChangeLabel);
        }

        public void ClearPropertyChange()
        {
            // Literal zeros select the int overload, whose zero branch empties the text and leaves
            // the color unchanged.
            FormatModifierProperty(0, _HealthValueChangeLabel);
            FormatModifierProperty(0, _DamageValueChangeLabel);
            FormatModifierProperty(0, _ArmorValueChangeLabel);
            FormatModifierProperty(0, _MovementSpeedValueChangeLabel);
            FormatModifierProperty(0, _RangeValueChangeLabel);
            FormatModifierProperty(0, _CommandPointsValueChangeLabel);
        }

        protected void FormatModifierProperty(int propertyChange, Text propertyChangeLabel)
        {
            // Zero hides the label by emptying its text, and the color is left as it was. A
            // positive value gets an explicit plus sign, while a negative one already carries its
            // minus sign, so 5 gives +5 and -3 gives -3.
            if (propertyChange == 0)
            {
                propertyChangeLabel.text = string.Empty;
            }
            else if (propertyChange > 0)
            {
                propertyChangeLabel.text = "+{0}".Format_(propertyChange);
                propertyChangeLabel.color = _BuildingScreenData._PositivePropertyValueChangeColor;
            }
            else if (propertyChange < 0)
            {
                propertyChangeLabel.text = "{0}".Format_(propertyChange);
                propertyChangeLabel.color = _BuildingScreenData._NegativePropertyValueChangeColor;
            }
        }

        protected void FormatModifierProperty(float propertyChange, Text propertyChangeLabel)
        {
            // Mathf.Approximately treats values within float rounding of zero as no change, so a
            // tiny leftover from subtracting two nearly equal floats shows no label instead of +0.
            if (Mathf.Approximately(propertyChange, 0))
            {
                propertyChangeLabel.text = string.Empty;
            }
            else if (propertyChange > 0)
            {
                // The 0.# pattern shows at most one decimal and drops a trailing zero, so 1.5
                // gives +1.5 and 2.0 gives +2.
                propertyChangeLabel.text = "+{0:0.#}".Format_(propertyChange);
                propertyChangeLabel.color = _BuildingScreenData._PositivePropertyValueChangeColor;
            }
            else if (propertyChange < 0)
            {
                propertyChangeLabel.text = "{0:0.#}".Format_(propertyChange);
                propertyChangeLabel.color = _BuildingScreenData._NegativePropertyValueChangeColor;
            }
        }

        // MONO

        protected void Awake()
        {
            // The labels are fetched before the base component wakes.
            UpdateComponentsWithID();
            
            base.Awake();
        }

        #endregion
    }
}
