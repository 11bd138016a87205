/*
 * Fills a stats panel with one indicator per emplacement property type, comparing the
 * emplacement's current property values with the next level's. Awake places the indicators in a
 * list indexed by property type. Each rebuild reads the current and next values, passes them with
 * workshop-wide min and max values to the matching indicator, and hides indicators for properties
 * the emplacement lacks. Mathf.Infinity marks a missing value throughout.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace Our.UI
{
    /// <summary>
    /// Emplacement stats panel.
    /// Can display two levels - current and next.
    /// </summary>
    public class EmplacementPropertiesGuiData : EmplacementGuiDataBase
    {
        #region Fields

        private const string TAG = "EmplacementPropertiesGuiData: ";

        /// <summary>
        /// Marks a property without a value.
        /// </summary>
        private const float _NoValue = Mathf.Infinity;

        /// <summary>
        /// If it is checked - will display next level data even when emplacement cannot be upgraded.
        /// </summary>
        [SerializeField]
        private bool _DisplayNextLevelDataWhenCannotUpgrade = false;

        /// <summary>
        /// Property status indicator component ID. EmplacementPropertyStatusIndicator component will be received from this ID.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("_ArsenalPropertyStatusIndicatorComponentID")]
        [RequiredComponentIDAttribute(typeof(EmplacementPropertyStatusIndicator), true)]
        protected string _EmplacementPropertyStatusIndicatorComponentID = "emplacement_property_indicator";

        /// <summary>
        /// Property status indicator components.
        /// </summary>
        private List<EmplacementPropertyStatusIndicator> _EmplacementPropertyIndicators = new List<EmplacementPropertyStatusIndicator>();

        #endregion

        #region Methods

        private void UpdateComponentsWithID()
        {
            List<EmplacementPropertyStatusIndicator> indicators = NewComponentsWithID.GetRegisteredComponents<EmplacementPropertyStatusIndicator>(_EmplacementPropertyStatusIndicatorComponentID);
            // Sizing the list to the property type count lets each indicator sit at the index of
            // its type cast to int. Slots without an indicator are skipped by the null check in
            // RebuildGUI. If two indicators share a type, the later one in the lookup order
            // replaces the earlier one.
            _EmplacementPropertyIndicators.SetSize(EmplacementDataHandlerBase._PropertyTypesCount);

            for (int i = 0; i < indicators.Count; i++)
            {
                EmplacementPropertyStatusIndicator indicator = indicators[i];
                _EmplacementPropertyIndicators[(int)indicator.EmplacementPropertyType] = indicator;
            }
        }
        #endregion

        #region ScreenComponentBase Implementation

        protected void Awake()
        {
            UpdateComponentsWithID();

            base.Awake();
        }


        #endregion

        #region EmplacementGuiData  Implementation

        protected override void RebuildGUI()
        {
            if (EmplacementDataHandler != null)
            {
                // These lists come from the workshop and are indexed by property type, the same
                // index used for the indicator list.
                List<float> propertiesMinValues = GameData.Get().WorkshopBuildingDataHandler.MinPropertyValues;
                List<float> propertiesMaxValues = GameData.Get().WorkshopBuildingDataHandler.MaxPropertyValues;

                List<float> playersPropertiesValues = new List<float>();
                List<float> nextLevelPropertiesValues = new List<float>();

                int propertyTypesCount = EmplacementDataHandlerBase._PropertyTypesCount;
                playersPropertiesValues.SetSize(propertyTypesCount);
                nextLevelPropertiesValues.SetSize(propertyTypesCount);

                // Every slot starts as the no-value marker, so a slot counts as present only once
                // a real value is written into it.
                for (int i = 0; i < propertyTypesCount; i++)
                {
                    playersPropertiesValues[i] = Mathf.Infinity;
                    nextLevelPropertiesValues[i] = Mathf.Infinity;
                }

                // At max level there is no next level, so the next values are simply the current
                // ones.
                if (EmplacementDataHandler.IsAtMaxLevel)
                {
                    EmplacementDataHandler.PlayersEmplacementProperties.GetPropertyValues(nextLevelPropertiesValues);
                }
                else
                {
                    EmplacementDataHandler.CalcPropertiesForNextLevel().GetPropertyValues(nextLevelPropertiesValues);
                }

                // Emplacement is not created yet.
                if (!EmplacementDataHandler.IsEmplacementCreated)
                {
                    // An emplacement that is not yet created shows zero for each property the next
                    // level will have. For example, next values [5, Infinity] give current values
                    // [0, Infinity], so the second property stays hidden.
                    for (int i = 0; i < playersPropertiesValues.Count; i++)
                    {
                        playersPropertiesValues[i] = nextLevelPropertiesValues[i] != _NoValue ? 0.0f : _NoValue;
                    }
                }
                else
                {
                    EmplacementDataHandler.PlayersEmplacementProperties.GetPropertyValues(playersPropertiesValues);
                }

                for (int i = 0; i < propertyTypesCount; i++)
                {
                    PropertyIndicatorWithProgressAndValueChange indicator = _EmplacementPropertyIndicators[i];
                    // Property types with no indicator registered are skipped.
                    if(indicator != null) {
                        // Indicators without a value are hidden.
                        bool enabled = playersPropertiesValues[i] != _NoValue;
                        // Visibility depends only on the current value, which for an uncreated
                        // emplacement follows from the next level's values.
                        indicator.gameObject.SetActive(enabled);

                        if (enabled)
                        {
                            float currentValue = playersPropertiesValues[i];
                            float minValue = propertiesMinValues[i];
                            float maxValue = propertiesMaxValues[i];
                            bool isEmplacementCreated = EmplacementDataHandler.IsEmplacementCreated;

                            // Next-level values are passed when the inspector flag forces it, when
                            // an upgrade is possible, or while one is running. Otherwise the
                            // four-argument overload gets only the current value.
                            if (_DisplayNextLevelDataWhenCannotUpgrade || EmplacementDataHandler.CanUpgrade() || EmplacementDataHandler.IsUpgrading())
                            {
                                // Will display next level with animation.
                                float nextValue = nextLevelPropertiesValues[i];
                                indicator.SetValue(currentValue, nextValue, minValue, maxValue, isEmplacementCreated);
                            }
                            else
                            {
                                // Won't display next level and will play only create animation.
                                indicator.SetValue(currentValue, minValue, maxValue, isEmplacementCreated);
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
