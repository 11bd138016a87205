/*
 * Describes the field repairs commander ability: each level holds an amount of hitpoints repaired.
 * The serialized level list gives the level count and the 1-based lookup used by the ability
 * handler. GetPropertyValues adds the repair amount to the display list after the base class has
 * written its own entries.
 */
namespace Our {

    using SimpleJSON;
    using UnityEngine;
    using Newtonsoft.Json;

    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class CommanderAbilityDataFieldRepairs : CommanderAbilityDataBase {

        private const string TAG = "CommanderAbilityDataFieldRepairs: ";

        #region Exposed Members

        [JsonProperty]
        [SerializeField]
        public System.Collections.Generic.List<AbilityLevelData> _AbilityLevelData = new System.Collections.Generic.List<AbilityLevelData>();

        #endregion

        #region Type Extensions

        [System.Serializable]
        public class AbilityProperties : CommanderAbilityDataBase.AbilityPropertiesBase {
            /// <summary>
            /// A whole number of hitpoints, cast to float only when copied into the display list.
            /// </summary>
            public int _AmountOfRepairedHitpoints;

            public override void GetPropertyValues(System.Collections.Generic.List<PropertyIndicatorWithProgressAndValueChange.Value> values) {
                base.GetPropertyValues(values);
                // Slot 9 requires the list to hold at least 10 entries.
                values[9] = (float)_AmountOfRepairedHitpoints;
            }
        }

        [System.Serializable]
        public class AbilityLevelData : CommanderAbilityDataBase.AbilityLevelDataBase {
            [JsonProperty]
            [SerializeField]
            [TableEditor.ExpandColumn]
            public AbilityProperties _AbilityProperties = new AbilityProperties();
            public override AbilityPropertiesBase AbilityProperties { get { return _AbilityProperties; } }
        }

        #endregion

        #region Implementation of GameData

        public override string GameDataID { get { return "CommanderAbilityDataFieldRepairs"; } }

        #endregion

        #region Implementation of CommanderAbilityDataBase

        public override int MaxAbilityLevel { get { return _AbilityLevelData.Count; } }

        /// <summary>
        /// Levels start at 1. An empty list gives MaxAbilityLevel 0, and any lookup throws.
        /// </summary>
        public override AbilityLevelDataBase GetAbilityLevelData(int level) {
            return _AbilityLevelData[level - 1];
        }

        #endregion
    }
}
