/*
 * Supplies per-level gate stats from a list of table rows and keeps the row for the player's
 * current level. The gate level is read from the workshop building's level, and Initialize
 * subscribes to the workshop's level-change event. On each change the current row is refreshed and
 * the workshop's new and old levels are passed on through _OnGateLevelChanged.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Our.TableEditor;
using Newtonsoft.Json.Linq;

namespace Our
{
    /// <summary>
    /// Provides gate data, dependent on the current gate level.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GateDataHandler : GameDataHandlerBase
    {
        private const string TAG = "GateDataHandler: ";

        /// <summary>
        /// Level 0 means no gate, and level 1 maps to the first row.
        /// </summary>
        public const int _MinGateLevel = 1;

        [TableEditorRowLevelData]
        [Serializable]
        public class GateLevelData
        {
            [SerializeField]
            [IncrementedNumberColumn]
            [JsonProperty]
            public int _Health;
        }

        [JsonProperty]
        [SerializeField]
        private List<GateLevelData> _GateLevelData = new List<GateLevelData>();

        public delegate void OnGateLevelChanged(int newLevel, int oldLevel);
        public OnGateLevelChanged _OnGateLevelChanged;

        private GateLevelData _CurrentPlayerGateProperties;



        public override string GameDataTypeID
        {
            get
            {
                return "GateData";
            }
        }

        public int MaxGateLevel
        {
            get
            {
                return _GateLevelData.Count;
            }
        }

        public int CurrentPlayerGateLevel
        {
            get
            {
                // We delegate the holding of the current gate level to the workshop because having both in sync
                // sucks really hard.
                return GameData.Get().WorkshopBuildingDataHandler.BuildingLevel;
            }
        }

        public bool IsGateBuilt
        {
            get
            {
                return CurrentPlayerGateLevel >= _MinGateLevel;
            }
        }

        /// <summary>
        /// The getter logs an error when no gate is built but still returns the stored value, which
        /// UpdateLevelBasedValues sets to null in that case.
        /// </summary>
        public GateLevelData CurrentPlayerGateProperties 
        {   get 
            {
                if (!IsGateBuilt) { Debug.LogError(TAG + "Accessing gate properties while gate wasn't even created!"); }
                return _CurrentPlayerGateProperties; 
            }
            set { _CurrentPlayerGateProperties = value; }
        }

        /// <summary>
        /// Levels start at 1, so level 3 reads row index 2, while level 0 or a level above
        /// MaxGateLevel makes the list indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public GateLevelData GetDataForLevel(int level)
        {
            return _GateLevelData[level-1];
        }

        /// <summary>
        /// A mismatch between the row count and the workshop's max level is only logged. Reading
        /// the workshop here relies on InitializeGameData having deserialized every handler first,
        /// and the current row is set after base initialization from the workshop's level at that
        /// moment.
        /// </summary>
        public override void Initialize()
        {
            if (MaxGateLevel != GameData.Get().WorkshopBuildingDataHandler.MaxBuildingLevel)
            {
                Debug.LogError(TAG + StringExtensions.Format_("{0}: maximal level of workshop building ({1}) and gate data ({2}) are different!",
                    name, GameData.Get().WorkshopBuildingDataHandler.MaxBuildingLevel, MaxGateLevel), this);
            }
            GameData.Get().WorkshopBuildingDataHandler._OnBuildingLevelChanged += OnWorkshopBuildingLevelChanged;
            base.Initialize();
            UpdateLevelBasedValues();
        }

        private void UpdateLevelBasedValues()
        {
            if (IsGateBuilt)
            {
                CurrentPlayerGateProperties = GetDataForLevel(CurrentPlayerGateLevel);
            }
            else
            {
                CurrentPlayerGateProperties = null;
            }
        }

        private void OnWorkshopBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            UpdateLevelBasedValues();
            if (_OnGateLevelChanged != null)
            {
                _OnGateLevelChanged(newBuildingLevel, oldBuildingLevel);
            }
        }


    }
}
