namespace Our {

    using SimpleJSON;
    using UnityEngine;
    using Newtonsoft.Json;

    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class CommanderAbilityDataSabotage : CommanderAbilityDataBase {

        private const string TAG = "CommanderAbilityDataSabotage: ";

        #region Exposed Members

        [JsonProperty]
        [SerializeField]
        public System.Collections.Generic.List<AbilityLevelData> _AbilityLevelData = new System.Collections.Generic.List<AbilityLevelData>();

        #endregion

        #region Type Extensions

        [System.Serializable]
        public class AbilityProperties : CommanderAbilityDataBase.AbilityPropertiesBase {
            [UnityEngine.Serialization.FormerlySerializedAs("_Duration")]
            public int _DisableDuration;

            public override void GetPropertyValues(System.Collections.Generic.List<PropertyIndicatorWithProgressAndValueChange.Value> values) {
                base.GetPropertyValues(values);
                values[4] = (float)_DisableDuration;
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

        public override string GameDataID { get { return "CommanderAbilityDataSabotage"; } }

        #endregion

        #region Implementation of CommanderAbilityDataBase

        public override int MaxAbilityLevel { get { return _AbilityLevelData.Count; } }

        public override AbilityLevelDataBase GetAbilityLevelData(int level) {
            return _AbilityLevelData[level - 1];
        }

        #endregion
    }
}
