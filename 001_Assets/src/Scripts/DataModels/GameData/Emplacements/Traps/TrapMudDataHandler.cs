/*
 * Holds the mud trap's per-level slow strength and slow duration, and turns a chosen level into a
 * TrapMudProperties object. UpdateEmplacementProperties copies both values from the level row.
 * TrapMudPropertyModifiers can then rescale them through GameDataPropertyModifier.ModifyValue, and
 * GetPropertyValues writes the results into an indexed list. Combine merges several modifier sets
 * into one before they are applied. The shared settings use the plain TrapBasePropertiesData type,
 * since the mud trap has no shared value of its own.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Our.TableEditor;
using UnityEngine;

#pragma warning disable CS0612 // Type or member is obsolete
namespace Our
{
    public class TrapMudDataHandler : TrapDataHandlerBase
    {
        private const string TAG = "TrapMudDataHandler: ";

        #region FIELDS
        #endregion


        #region PROPERTIES

        [SerializeField]
        [JsonProperty]
        protected TrapBasePropertiesData _TrapBaseProperties = new TrapBasePropertiesData();

        /// <summary>
        /// Rows in level order; index 0 holds level 1, so Count is the top level.
        /// </summary>
        [JsonProperty]
        [SerializeField]
        private List<TrapMudLevelData> _TrapLevelData = new List<TrapMudLevelData>();

        #endregion // PROPERTIES 

        #region METHODS

        public TrapMudDataHandler()
        {
        }

        #endregion // METHODS

        #region INITIALIZATION

        public override string GameDataTypeID { get { return "TrapMud"; } }

        public override string EmplacementName { get { return Localisation.Get().GetString("TRAP_MUD_NAME"); } }
        public override string EmplacementDescription { get { return Localisation.Get().GetString("TRAP_MUD_DESCRIPTION"); } }

        public override void Initialize()
        {
            base.Initialize();
        }

        #endregion // INITIALIZATION

        #region GET DATA

        public override int MaxEmplacementLevel { get { return _TrapLevelData.Count; } }

        /// <summary>
        /// Level 3 reads index 2. A level below 1 or above Count makes the List indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override EmplacementDataHandlerBase.EmplacementLevelDataBase GetEmplacementLevelData(int level)
        {
            return _TrapLevelData[level - 1];
        }

        /// <summary>
        /// Null if the player's properties are of another type, since the as cast does not throw.
        /// </summary>
        public TrapMudProperties PlayerMudProperties { get {return PlayersTrapProperties as TrapMudProperties; } }

        protected override EmplacementDataHandlerBase.EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
        {
            return new TrapMudProperties();
        }

        protected override EmplacementDataHandlerBase.EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance()
        {
            return new TrapMudPropertyModifiers();
        }

        /// <summary>
        /// Base values come first, then the two mud values. The as casts need this handler's own
        /// row and properties types; with any other type they yield null and the assignments throw
        /// NullReferenceException.
        /// </summary>
        protected override void UpdateEmplacementProperties( EmplacementDataHandlerBase.EmplacementLevelDataBase currentLevelDataBase,
            EmplacementDataHandlerBase.EmplacementPropertiesBase propertiesBase)
        {
            base.UpdateEmplacementProperties(currentLevelDataBase, propertiesBase);

            TrapMudLevelData levelData = currentLevelDataBase as TrapMudLevelData;
            TrapMudProperties properties = propertiesBase as TrapMudProperties;

            properties._SpeedModificator = levelData._SpeedModificator;
            // The level's whole-number duration is stored as a float here, so 2 becomes 2.0.
            properties._Duration = levelData._Duration;

        }

        #endregion // GET DATA

        #region CLASSES AND STRUCTS

        [System.Serializable]
        public class TrapMudLevelData : TrapLevelDataBase
        {
            [SerializeField]
            [IncrementedNumberColumnAttribute]
            [JsonProperty]
            [TooltipAttribute("How much are soldiers slowed down.")]
            public float _SpeedModificator;

            [SerializeField]
            [JsonProperty]
            [IncrementedNumberColumnAttribute]
            [TooltipAttribute("How long are soldiers being slow down after leaving the mud cell.")]
            public int _Duration;
        }

        [System.Serializable]
        public class TrapMudPropertyModifiers : TrapPropertyModifiers
        {
            /// <summary>
            /// Modifier for the slow amount; Combine merges these and ModifyEmplacementProperties
            /// applies them.
            /// </summary>
            [JsonProperty]
            [SerializeField]
            public GameDataPropertyModifier _SpeedModificator =  new GameDataPropertyModifier();
            [JsonProperty]
            [SerializeField]
            public GameDataPropertyModifier _Duration = new GameDataPropertyModifier();
            

            /// <summary>
            /// The base part is always merged. The mud fields are merged only when the other set is
            /// also a TrapMudPropertyModifiers, so a set of another type adds only its shared
            /// fields.
            /// </summary>
            public override void Combine(EmplacementPropertyModifiersBase otherPropertiesModifiersBase)
            {
                base.Combine(otherPropertiesModifiersBase);

                TrapMudPropertyModifiers otherTrapProperties = otherPropertiesModifiersBase as TrapMudPropertyModifiers;

                if (otherTrapProperties != null)
                {
                    _SpeedModificator.Combine(otherTrapProperties._SpeedModificator);
                    _Duration.Combine(otherTrapProperties._Duration);
                }
            }

            /// <summary>
            /// Runs the base modifications before rewriting the two mud values with their
            /// modifiers' results. propertiesBase must be a TrapMudProperties, or the as cast
            /// leaves null and the reads throw.
            /// </summary>
            public override void ModifyEmplacementProperties(EmplacementPropertiesBase propertiesBase)
            {
                base.ModifyEmplacementProperties(propertiesBase);

                TrapMudProperties trapMudProperties = propertiesBase as TrapMudProperties;

                trapMudProperties._SpeedModificator = _SpeedModificator.ModifyValue(trapMudProperties._SpeedModificator);
                trapMudProperties._Duration = _Duration.ModifyValue(trapMudProperties._Duration);

            }
        }

        public class TrapMudProperties : TrapProperties
        {
            public float _SpeedModificator;
            public float _Duration;

            /// <summary>
            /// values must already have slots at the SpeedModificator and Duration indices, because
            /// the List indexer replaces existing entries and does not grow the list.
            /// </summary>
            public override void GetPropertyValues(List<float> values)
            {
                base.GetPropertyValues(values);

                values[(int)PropertyType.SpeedModificator] = _SpeedModificator;
                values[(int)PropertyType.Duration] = _Duration;
            }
        }

        #endregion
    }
}
