/*
 * Supplies the 1x3 cover's data: type ID, localised name, level save key, and building handler
 * taken from the global GameData. The serialized per-level list reaches CoverDataHandlerBase
 * through CoverUpgradeLevels.
 */
namespace Our {

    using SimpleJSON;
    using UnityEngine;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class Cover1x3DataHandler : CoverDataHandlerBase {

        private const string TAG = "Cover1x3DataHandler: ";
		
        #region Implementation of GameData
		
		public override string GameDataTypeID  				{ get { return "Cover1x3"; } }
		
        #endregion
		
        #region Implementation of GameDataWithAdjustableLevel
		
		// game data
        [JsonProperty]
        [SerializeField]
        protected System.Collections.Generic.List<CoverLevelData> _CoverLevelData;
		[SerializeField]
		private LocalisedString _CoverName;
				
        /// <summary>
        /// Initializes the name with an empty key and the level list as empty, so later reads need
        /// no null checks.
        /// </summary>
        public Cover1x3DataHandler() {
            _CoverName = new LocalisedString(string.Empty);
            _CoverLevelData = new System.Collections.Generic.List<CoverLevelData>();
        }
		
		/// <summary>
		/// A fixed key separate from the 1x1 and 1x2 handlers keeps each cover size's saved level
		/// apart.
		/// </summary>
		protected override string CoverLevelSaveKey { get { return "Cover3_Level"; } }

        #endregion
		
		#region Implementation of Cover1x3DataHandler
		
		public override string 						CoverName				{ get { return _CoverName;	} }
		public override BuildingDataHandlerBase 	CoverBuildingHandler	{ get { return GameData.Get().Cover1x3BuildingDataHandler; } }
		
        #endregion

        #region CoverDataHandlerBase abstract members implementation

        /// <summary>
        /// Returns the stored list itself, so changes made through it affect this handler's data.
        /// </summary>
        protected override System.Collections.Generic.List<CoverLevelData> CoverUpgradeLevels { get { return _CoverLevelData; } }

        #endregion
    }
}
