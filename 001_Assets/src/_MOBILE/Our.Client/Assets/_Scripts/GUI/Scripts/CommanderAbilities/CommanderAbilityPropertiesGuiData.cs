using System.Collections.Generic;
using UnityEngine;

namespace Our.UI
{
    /// <summary>
    /// Shows each ability property as a current value next to its upgraded value. The bounds come
    /// from the arsenal's min and max list for that property.
    /// </summary>
    public class CommanderAbilityPropertiesGuiData : CommanderAbilityGuiDataBase
    {
        private const string TAG = "CommanderAbilityPropertiesGuiData: ";

        #region Inspector variables (private) -------------------------------------------

        //List of Ability Property Status Indicators
        [SerializeField] [RequiredComponentID(typeof(CommanderAbilityPropertyStatusIndicator), ComponentIDAttribute.Options.OptionOptional)]
        protected string _CommanderAbilityPropertyIndicatorComponentID = "ability_property_indicator";

        #region IternalUseOnly

        private List<CommanderAbilityPropertyStatusIndicator> _CommanderAbilityStatusIndicators = new List<CommanderAbilityPropertyStatusIndicator>();

        #endregion

        #endregion

        #region Public Interface

        private void UpdateComponentsWithID()
        {
            var indicators = NewComponentsWithID.GetRegisteredComponents<CommanderAbilityPropertyStatusIndicator>(_CommanderAbilityPropertyIndicatorComponentID);
            // The list is indexed by PropertyType cast to int, so it needs _PropertyTypesCount
            // slots. If two indicators share a type, the later one replaces the earlier.
            _CommanderAbilityStatusIndicators.SetSize(CommanderAbilityDataBase._PropertyTypesCount); // Initialize the List of Status indicators with the same size as PropertyTypes
            for (int i = 0; i < indicators.Count; i++)
            {
                var indicator = indicators[i];
                _CommanderAbilityStatusIndicators[(int)indicator.AbilityPropertyType] = indicator;
                // Assign to the list of Status Indicators a corresponding indicator for the corresponding type in the entire list. All missing ones will be set to null.
                // Each indicated will be stored to the list at a position corresponding to its PropertyType
            }
        }

        #region Class Functions

        protected void Awake()
        {
            UpdateComponentsWithID();
            base.Awake();
        }

        protected override void RebuildGUI() // Updates display
        {
            if (this.CommanderAbilityDataHandler != null) // Check if Commander Ability Data Handler is set
            {
                var minCommanderPropertyValues = GameData.Get().ArsenalBuildingDataHandler.MinCommanderPropertyValues;
                var maxCommanderPropertyValues = GameData.Get().ArsenalBuildingDataHandler.MaxCommanderPropertyValues;
                var curPropertyValues = new List<PropertyIndicatorWithProgressAndValueChange.Value>();
                var upgradedPropertyValues = new List<PropertyIndicatorWithProgressAndValueChange.Value>();
                var size = CommanderAbilityDataBase._PropertyTypesCount;
                curPropertyValues.SetSize(size); 
                upgradedPropertyValues.SetSize(size);
                for (int i = 0; i < size; i++) // For all Property Types
                {
                    // Every slot starts as _NoValue, so property types the ability lacks stay
                    // unset and their indicators stay hidden.
                    curPropertyValues[i] = PropertyIndicatorWithProgressAndValueChange.Value._NoValue;
                    upgradedPropertyValues[i] = PropertyIndicatorWithProgressAndValueChange.Value._NoValue;
                }   
                // At max level the upgraded column repeats the current values, so no change is
                // shown.
                if (this.CommanderAbilityDataHandler.IsAtMaxLevel)
                {
                    this.CommanderAbilityDataHandler.CurrentAbilityProperties.GetPropertyValues(upgradedPropertyValues);
                    // Stores all current properties to the upgradedPropertyValues list
                }
                else
                {
                    this.CommanderAbilityDataHandler.GetNextLevelAbilityData().AbilityProperties.GetPropertyValues(upgradedPropertyValues);
                    // Copies the next level properties to "upgradedPropertyValues"
                }
                if (!this.CommanderAbilityDataHandler.IsAvailable)
                    // Check if the commander ability is not available yet
                {
                    // While unavailable, each current value copies the upgraded one with both
                    // values set to 0. A property upgraded to 50 then shows 0 before 50, and IsSet
                    // follows the upgraded entry.
                    for (int i = 0; i < curPropertyValues.Count; i++)
                    {
                        var curValue = upgradedPropertyValues[i]; 
                             // Current values are the upgraded ones with their values reset to 0
                        curValue._Value1 = 0.0f;
                        curValue._Value2 = 0.0f;
                        curPropertyValues[i] = curValue;
                    }
                }
                else
                {
                    this.CommanderAbilityDataHandler.CurrentAbilityProperties.GetPropertyValues(curPropertyValues);
                }
                for (int i = 0; i < size; i++) // For all Property Types
                {
                    var propertyIndicator = _CommanderAbilityStatusIndicators[i];
                    if (propertyIndicator != null)
                    {
                        // Visibility follows whether the current value is set.
                        var showIndicator = curPropertyValues[i].IsSet;
                        propertyIndicator.gameObject.SetActive(showIndicator);
                        if (showIndicator)
                        {
                            // The min and max lists are read at the same index, so they need an
                            // entry for every property type.
                            propertyIndicator.SetValue(curPropertyValues[i], upgradedPropertyValues[i], minCommanderPropertyValues[i], maxCommanderPropertyValues[i], this.CommanderAbilityDataHandler.IsAvailable);
                            // All values from Commmander Ability will be stored into GUI fillbar
                        } 
                    }
                }
            }
        }

		#endregion

        #endregion
    }
}
