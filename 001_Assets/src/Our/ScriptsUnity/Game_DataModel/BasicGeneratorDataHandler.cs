/*
 * Holds the basic generator's game data: a type ID, a localised name and description, and a list
 * of per-level generator data. Newtonsoft.Json fills the list through its JsonProperty field, and
 * Unity fills it through SerializeField. The maximum level and the per-level lookup both read that
 * one list, so its length is the level cap.
 */
namespace Our {

    using SimpleJSON;
    using UnityEngine;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class BasicGeneratorDataHandler : PowerGeneratorDataHandlerBase {

        private const string TAG = "BasicGeneratorDataHandler: ";

        [JsonProperty]
        [SerializeField]
        private System.Collections.Generic.List<PowerGeneratorLevelDataBase> _PowerGeneratorLevelData = new System.Collections.Generic.List<PowerGeneratorLevelDataBase>();

        #region Implementation of GameData

        public override string GameDataTypeID { get { return "BasicGenerator"; } }

        #endregion

        #region Implementation of EmplacementDataHandlerBase

        public override string EmplacementName { get { return Localisation.Get().GetString("BASIC_GENERATOR_NAME"); } }

        public override string EmplacementDescription { get { return Localisation.Get().GetString("BASIC_GENERATOR_DESCRIPTION"); } }

        #endregion

        public override void Initialize() {
            base.Initialize();
        }

        #region Implementation of EmplacementDataHandlerBase

        public override int MaxEmplacementLevel { get { return _PowerGeneratorLevelData.Count; } }

        public override EmplacementLevelDataBase GetEmplacementLevelData(int level) {
            // Levels are 1-based: level 1 reads index 0. Level 0, or a level above the list count,
            // throws ArgumentOutOfRangeException.
            return _PowerGeneratorLevelData[level - 1];
        }

        #endregion
    }
}
