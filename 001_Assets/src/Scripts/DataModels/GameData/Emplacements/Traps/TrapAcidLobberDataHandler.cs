/*
 * Holds one TrapAcidLobberLevelData entry per level, so the maximum level is the list length and
 * level n reads entry n-1. CreateEmplacementPropertiesInstance supplies a TrapAcidLobberProperties
 * object. UpdateEmplacementProperties fills it with the base fields first and then the pool
 * duration and tick length of the given level. Those properties then write both values into the
 * shared property list at the indexes of their PropertyType.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Our.TableEditor;
using UnityEngine;

namespace Our
{
    /// <summary>
    /// Data of the acid pool the acid lobber turret leaves: damage per tick, tick length and how long the pool lasts.
    /// </summary>
    public class TrapAcidLobberDataHandler : TrapDataHandlerBase
    {
        private const string TAG = "TrapAcidLobberDataHandler: ";

        /// <summary>
        /// Read by both Unity and Json.NET; the list order is the level order.
        /// </summary>
        [JsonProperty]
        [SerializeField]
        private List<TrapAcidLobberLevelData> _TrapLevelData = new List<TrapAcidLobberLevelData>();

        public override string GameDataTypeID { get { return "TrapAcidLobber"; } }

        public override string EmplacementName { get { return Localisation.Get().GetString("TRAP_ACID_LOBBER_NAME"); } }
        public override string EmplacementDescription { get { return Localisation.Get().GetString("TRAP_ACID_LOBBER_DESCRIPTION"); } }

        /// <summary>
        /// An empty list gives a maximum level of zero.
        /// </summary>
        public override int MaxEmplacementLevel { get { return _TrapLevelData.Count; } }

        public override EmplacementDataHandlerBase.EmplacementLevelDataBase GetEmplacementLevelData(int level)
        {
            // Levels start at 1, so level 1 reads index 0. Level 0, or a level above Count, throws
            // ArgumentOutOfRangeException.
            return _TrapLevelData[level - 1];
        }

        protected override EmplacementDataHandlerBase.EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
        {
            return new TrapAcidLobberProperties();
        }

        protected override void UpdateEmplacementProperties(EmplacementDataHandlerBase.EmplacementLevelDataBase currentLevelDataBase,
            EmplacementDataHandlerBase.EmplacementPropertiesBase propertiesBase)
        {
            base.UpdateEmplacementProperties(currentLevelDataBase, propertiesBase);

            // The as casts give null for other types, and the assignments below would then throw
            // NullReferenceException, so both arguments must be the acid lobber types.
            TrapAcidLobberLevelData levelData = currentLevelDataBase as TrapAcidLobberLevelData;
            TrapAcidLobberProperties properties = propertiesBase as TrapAcidLobberProperties;

            properties._Duration = levelData._Duration;
            properties._DamageTickDuration = levelData._DamageTickDuration;
        }

        [System.Serializable]
        public class TrapAcidLobberLevelData : TrapLevelDataBase
        {
            [SerializeField]
            [JsonProperty]
            [IncrementedNumberColumnAttribute]
            [TooltipAttribute("How long the acid pool lasts, seconds.")]
            public float _Duration;

            /// <summary>
            /// Keeps one second when the data sets no value for it.
            /// </summary>
            [SerializeField]
            [JsonProperty]
            [IncrementedNumberColumnAttribute]
            [TooltipAttribute("Seconds between two damage ticks of the acid.")]
            public float _DamageTickDuration = 1f;
        }

        public class TrapAcidLobberProperties : TrapProperties
        {
            public float _Duration;
            public float _DamageTickDuration;

            public override void GetPropertyValues(List<float> values)
            {
                base.GetPropertyValues(values);

                // The list indexer only overwrites existing entries, so values must already be
                // longer than both PropertyType indexes. The base call runs first, so these two
                // writes win over any value it set there.
                values[(int)PropertyType.Duration] = _Duration;
                values[(int)PropertyType.DamageTickDuration] = _DamageTickDuration;
            }
        }
    }
}
