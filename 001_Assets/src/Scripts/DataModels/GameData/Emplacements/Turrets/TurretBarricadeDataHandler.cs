/*
 * Stores the barricade turret's per-level active and recharge durations and exposes them as
 * TurretBarricadeProperties. GetTurretBarricadeProperties asks the inherited
 * GetEmplacementProperties for a level and casts the result, so it relies on
 * CreateEmplacementPropertiesInstance returning that type. UpdateEmplacementProperties fills the
 * base values first and then the two durations from the selected row. Newtonsoft serialization of
 * the handler is opt-in, so only its fields marked JsonProperty are written.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Our.TableEditor;
using UnityEngine;

#pragma warning disable CS0612 // Type or member is obsolete
namespace Our
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TurretBarricadeDataHandler : TurretDataHandlerBase
    {
        private const string TAG = "TurretBarricadeDataHandler: ";

        #region FIELDS
        #endregion

        #region PROPERTIES

        [SerializeField]
        [JsonProperty]
        protected TurretBasePropertiesData _TurretBaseProperties = new TurretBasePropertiesData();

        [JsonProperty]
        [SerializeField]
        private List<TurretBarricadeLevelData> _TurretLevelData = new List<TurretBarricadeLevelData>();

        #endregion // PROPERTIES 

        #region METHODS

        public TurretBarricadeDataHandler()
        {
        }

        /// <summary>
        /// The direct cast throws InvalidCastException, rather than returning null, if the result
        /// is of another type.
        /// </summary>
        public TurretBarricadeProperties GetTurretBarricadeProperties(int level)
        {
            return (TurretBarricadeProperties)GetEmplacementProperties(level);
        }

        protected override EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
        {
            return new TurretBarricadeProperties();
        }

        /// <summary>
        /// Base turret values come first, then the two durations, copied unchanged from the row.
        /// Both arguments must be the barricade types, or the as casts leave null and the
        /// assignments throw.
        /// </summary>
        protected override void UpdateEmplacementProperties( EmplacementLevelDataBase currentLevelDataBase,
            EmplacementPropertiesBase propertiesBase)
        {
            base.UpdateEmplacementProperties(currentLevelDataBase, propertiesBase);

            TurretBarricadeLevelData levelData = currentLevelDataBase as TurretBarricadeLevelData;
            TurretBarricadeProperties properties = propertiesBase as TurretBarricadeProperties;

            properties._DurationActive = levelData._DurationActive;
            properties._DurationRecharge = levelData._DurationRecharge;

        }

        #endregion // METHODS

        #region INITIALIZATION

        public override string GameDataTypeID { get { return "TurretBarricade"; } }

        public override string EmplacementName { get { return Localisation.Get().GetString("TURRET_BARRICADE_NAME"); } }
        public override string EmplacementDescription { get { return Localisation.Get().GetString("TURRET_BARRICADE_DESCRIPTION"); } }

        public override void Initialize()
        {
            base.Initialize();
        }

        #endregion // INITIALIZATION

        #region GET DATA

        protected override TurretBasePropertiesData TurretBaseProperties { get { return _TurretBaseProperties; } }

        public override int MaxEmplacementLevel { get { return _TurretLevelData.Count; } }

        /// <summary>
        /// Level 1 maps to index 0. A level of 0 or above MaxEmplacementLevel throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override EmplacementLevelDataBase GetEmplacementLevelData(int level)
        {
            return _TurretLevelData[level - 1];
        }

        #endregion // GET DATA

        #region CLASSES AND STRUCTS

        [System.Serializable]
        public class TurretBarricadeLevelData : TurretLevelDataBase
        {
            [JsonProperty]
            [TooltipAttribute("Duration in seconds for active state")]
            public float _DurationActive;
            [JsonProperty]
            [TooltipAttribute("Duration in seconds for idle state")]
            public float _DurationRecharge;
        }

        public class TurretBarricadeProperties : TurretProperties
        {
            public float _DurationActive;
            public float _DurationRecharge;
        }

        #endregion
    }
}
