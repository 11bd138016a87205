/*
 * Supplies the mine trap's level table and turns a chosen level into a TrapMineProperties object.
 * Per-level rows are deserialized into _TrapLevelData and shared settings into
 * _TrapBaseProperties. GetEmplacementLevelData picks a row, CreateEmplacementPropertiesInstance
 * supplies the properties object, and UpdateEmplacementProperties copies values into it. The
 * explosion delay changes from level to level, but the reveal range comes from the one shared
 * settings object, so every level gets the same range. The mine's modifier class only passes
 * through to its base and adds nothing of its own.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Our.TableEditor;
using UnityEngine;

#pragma warning disable CS0612 // Type or member is obsolete
namespace Our
{
    public class TrapMineDataHandler : TrapDataHandlerBase
    {
        private const string TAG = "TrapMineDataHandler: ";

        #region FIELDS
        #endregion


        #region PROPERTIES

        /// <summary>
        /// Settings shared by every level; its reveal range is copied into each computed property
        /// set.
        /// </summary>
        [SerializeField]
        [JsonProperty]
        protected TrapMineBasePropertiesData _TrapBaseProperties = new TrapMineBasePropertiesData();

        /// <summary>
        /// One entry per level, in level order: entry 0 is level 1, so the list's length is the
        /// highest level.
        /// </summary>
        [SerializeField]
        [JsonProperty]
        private List<TrapMineLevelData> _TrapLevelData = new List<TrapMineLevelData>();

        #endregion // PROPERTIES 

        #region METHODS

        public TrapMineDataHandler()
        {
        }

        #endregion // METHODS

        #region INITIALIZATION

        public override string GameDataTypeID { get { return "TrapMine"; } }

        public override string EmplacementName { get { return Localisation.Get().GetString("TRAP_MINE_NAME"); } }
        public override string EmplacementDescription { get { return Localisation.Get().GetString("TRAP_MINE_DESCRIPTION"); } }

        public override void Initialize()
        {
            base.Initialize();
        }

        #endregion // INITIALIZATION

        #region GET DATA

        public override int MaxEmplacementLevel { get { return _TrapLevelData.Count; } }

        /// <summary>
        /// Levels are 1-based, so level 1 reads index 0 and level 4 reads index 3. Level 0, a
        /// negative level or one above MaxEmplacementLevel makes the List indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override EmplacementDataHandlerBase.EmplacementLevelDataBase GetEmplacementLevelData(int level)
        {
            return _TrapLevelData[level - 1];
        }

        /// <summary>
        /// Null when PlayersTrapProperties is not a TrapMineProperties, because the as cast yields
        /// null instead of throwing.
        /// </summary>
        public TrapMineProperties PlayerMineProperties { get {return PlayersTrapProperties as TrapMineProperties; } }

        protected override EmplacementDataHandlerBase.EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
        {
            return new TrapMineProperties();
        }

        protected override EmplacementDataHandlerBase.EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance()
        {
            return new TrapMinePropertyModifiers();
        }

        /// <summary>
        /// The base fields are filled first, then the mine-specific ones. Both arguments must be
        /// the mine types: the as casts yield null for any other type, and the assignments below
        /// then throw NullReferenceException.
        /// </summary>
        protected override void UpdateEmplacementProperties( EmplacementDataHandlerBase.EmplacementLevelDataBase currentLevelDataBase,
            EmplacementDataHandlerBase.EmplacementPropertiesBase propertiesBase)
        {
            base.UpdateEmplacementProperties(currentLevelDataBase, propertiesBase);

            TrapMineLevelData levelData = currentLevelDataBase as TrapMineLevelData;
            TrapMineProperties properties = propertiesBase as TrapMineProperties;

            properties._ExplosionDelaySeconds = levelData._ExplosionDelaySeconds;
            // Replaces the properties default of 1 with the shared value, which is 3 unless the
            // data sets another.
            properties._RevealGridRange = _TrapBaseProperties._RevealGridRange;

        }

        #endregion // GET DATA

        #region CLASSES AND STRUCTS

        [System.Serializable]
        public class TrapMineBasePropertiesData : TrapBasePropertiesData
        {
            [JsonProperty]
            [TooltipAttribute("Extension of GridSize of the mine at which it will be revealed")]
            [IncrementedNumberColumn]
            [SerializeField]
            public int _RevealGridRange = 3;
        }

        [System.Serializable]
        public class TrapMineLevelData : TrapLevelDataBase
        {
            [SerializeField]
            [JsonProperty]
            [IncrementedNumberColumnAttribute]
            [TooltipAttribute("Delay between triggering the mine and it's explosion.")]
            public float _ExplosionDelaySeconds;
        }

        [System.Serializable]
        public class TrapMinePropertyModifiers : TrapPropertyModifiers
        {
            public override void Combine(EmplacementPropertyModifiersBase otherPropertiesModifiersBase)
            {
                base.Combine(otherPropertiesModifiersBase);
            }

            public override void ModifyEmplacementProperties(EmplacementPropertiesBase propertiesBase)
            {
                base.ModifyEmplacementProperties(propertiesBase);
            }
        }

        public class TrapMineProperties : TrapProperties
        {
            public float _ExplosionDelaySeconds;
            /// <summary>
            /// This is a starting value only; UpdateEmplacementProperties replaces it with the
            /// shared setting.
            /// </summary>
            public int _RevealGridRange = 1;

            /// <summary>
            /// Adds no mine-specific entries, so the list holds only what the base writes.
            /// </summary>
            public override void GetPropertyValues(List<float> values)
            {
                base.GetPropertyValues(values);


            }
        }

        #endregion
    }
}
