/*
 * Describes the battle song commander ability as an ordered list of levels, each holding a
 * duration and attack, defence, movement-speed and attack-speed modifiers. Json and Unity
 * serialization fill the list. MaxAbilityLevel and GetAbilityLevelData expose it to the shared
 * ability handler, which reads the current level's properties. GetPropertyValues copies those
 * properties into fixed slots of a caller-supplied list.
 */
namespace Our {

    using SimpleJSON;
    using UnityEngine;
    using Newtonsoft.Json;

    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class CommanderAbilityDataBattleSong : CommanderAbilityDataBase {

        private const string TAG = "CommanderAbilityDataBattleSong: ";

        #region Exposed Members

        /// <summary>
        /// Entry 0 is level 1, so the list count is the highest reachable level.
        /// </summary>
        [JsonProperty]
        [SerializeField]
        public System.Collections.Generic.List<AbilityLevelData> _AbilityLevelData = new System.Collections.Generic.List<AbilityLevelData>();

        #endregion

        #region Type Extensions

        [System.Serializable]
        public class AbilityProperties : CommanderAbilityDataBase.AbilityPropertiesBase {
            public int _Duration;
            public float _AttackModifier;
            /// <summary>
            /// FormerlySerializedAs lets Unity load data saved under the old field name into this
            /// renamed field, so existing assets keep their values.
            /// </summary>
            [UnityEngine.Serialization.FormerlySerializedAs("_DamageProtection")]
            public float _DefenseModifier;
            [UnityEngine.Serialization.FormerlySerializedAs("_MovementSpeedBuff")]
            public float _MovementSpeedModifier;
            [UnityEngine.Serialization.FormerlySerializedAs("_AttackSpeedBuff")]
            public float _AttackSpeedModifier;

            /// <summary>
            /// Runs the base version first, then overwrites slots 3, 7, 8, 10 and 6 with this
            /// ability's values. The list must already hold at least 11 entries or the indexer
            /// throws.
            /// </summary>
            public override void GetPropertyValues(System.Collections.Generic.List<PropertyIndicatorWithProgressAndValueChange.Value> values) {
                base.GetPropertyValues(values);
                values[3] = (float)_Duration;
                values[7] = _AttackModifier;
                values[8] = _DefenseModifier;
                values[10] = _MovementSpeedModifier;
                values[6] = _AttackSpeedModifier;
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

        public override string GameDataID { get { return "CommanderAbilityDataBattleSong"; } }

        #endregion

        #region Implementation of CommanderAbilityDataBase

        public override int MaxAbilityLevel { get { return _AbilityLevelData.Count; } }

        /// <summary>
        /// Converts the 1-based level to an index, so level 2 reads entry 1. Level 0 or a level
        /// past the count throws.
        /// </summary>
        public override AbilityLevelDataBase GetAbilityLevelData(int level) {
            return _AbilityLevelData[level - 1];
        }

        #endregion
    }
}
