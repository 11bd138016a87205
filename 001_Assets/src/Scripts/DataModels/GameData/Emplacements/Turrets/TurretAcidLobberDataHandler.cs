/*
 * Describes the acid lobber turret through a table of per-level rows, each adding a projectile
 * travel speed to the common turret fields. One shared TurretBasePropertiesData is exposed through
 * the TurretBaseProperties override. UpdateEmplacementProperties copies the chosen row's speed
 * into an AcidLobberProperties object made by the factory override. AcidLobberPropertyModifiers
 * can merge adjustments to that speed and then apply them, and GetPropertyValues publishes it at
 * the ProjectileTravelSpeed index. In each override the base step runs before the lobber-specific
 * step.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Our.TableEditor;
using UnityEngine;

#pragma warning disable CS0612 // Type or member is obsolete
namespace Our
{
    public class TurretAcidLobberDataHandler : TurretDataHandlerBase
    {
        private const string TAG = "TurretAcidLobberDataHandler: ";

        #region FIELDS
        #endregion


        #region PROPERTIES

        /// <summary>
        /// Shared turret settings, handed to the base through the TurretBaseProperties override.
        /// </summary>
        [SerializeField]
        [JsonProperty]
        protected TurretBasePropertiesData _TurretBaseProperties = new TurretBasePropertiesData();

        /// <summary>
        /// Rows in level order; the first row is level 1, and Count is the top level.
        /// </summary>
        [JsonProperty]
        [SerializeField]
        private List<AcidLobberLevelData> _TurretLevelData = new List<AcidLobberLevelData>();

        #endregion // PROPERTIES 

        #region METHODS

        public TurretAcidLobberDataHandler()
        {
        }

        #endregion // METHODS

        #region INITIALIZATION

        public override string GameDataTypeID { get { return "TurretAcidLobber"; } }

        public override string EmplacementName { get { return Localisation.Get().GetString("TURRET_ACIDLOBBER_NAME"); } }
        public override string EmplacementDescription { get { return Localisation.Get().GetString("TURRET_ACIDLOBBER_DESCRIPTION"); } }

        public override void Initialize()
        {
            base.Initialize();

        }

        #endregion // INITIALIZATION

        #region GET DATA

        protected override TurretBasePropertiesData TurretBaseProperties { get { return _TurretBaseProperties; } }

        public override int MaxEmplacementLevel { get { return _TurretLevelData.Count; } }

        /// <summary>
        /// Turns the 1-based level into a list index, so level 2 reads index 1. Levels outside 1 to
        /// MaxEmplacementLevel throw ArgumentOutOfRangeException.
        /// </summary>
        public override EmplacementDataHandlerBase.EmplacementLevelDataBase GetEmplacementLevelData(int level)
        {
            return _TurretLevelData[level - 1];
        }

        /// <summary>
        /// Null when the player's turret properties are not an AcidLobberProperties, as the as cast
        /// does not throw.
        /// </summary>
        public AcidLobberProperties PlayerAcidLobberProperties { get { return PlayersTurretProperties as AcidLobberProperties; } }

        protected override EmplacementDataHandlerBase.EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
        {
            return new AcidLobberProperties();
        }

        protected override EmplacementDataHandlerBase.EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance()
        {
            return new AcidLobberPropertyModifiers();
        }

        /// <summary>
        /// Expects this handler's own row and properties types. The as casts give null for any
        /// other type, and the copy then throws NullReferenceException.
        /// </summary>
        protected override void UpdateEmplacementProperties( EmplacementDataHandlerBase.EmplacementLevelDataBase currentLevelDataBase,
            EmplacementDataHandlerBase.EmplacementPropertiesBase propertiesBase)
        {
            base.UpdateEmplacementProperties(currentLevelDataBase, propertiesBase);

            AcidLobberLevelData levelData = currentLevelDataBase as AcidLobberLevelData;
            AcidLobberProperties properties = propertiesBase as AcidLobberProperties;

            properties._ProjectileTravelSpeed = levelData._ProjectileTravelSpeed;
        }

        #endregion // GET DATA

        #region CLASSES AND STRUCTS

        [System.Serializable]
        public class AcidLobberLevelData : TurretLevelDataBase
        {
            [JsonProperty]
            [SerializeField]
            public float _ProjectileTravelSpeed;
        }

        [System.Serializable]
        public class AcidLobberPropertyModifiers : TurretPropertyModifiers
        {
            [SerializeField]
            [JsonProperty]
            public GameDataPropertyModifier _ProjectileTravelSpeed = new GameDataPropertyModifier();

            /// <summary>
            /// Only a modifier set of the same type adds a speed modifier; any other set is merged
            /// through the base alone.
            /// </summary>
            public override void Combine(EmplacementPropertyModifiersBase otherPropertiesModifiersBase)
            {
                base.Combine(otherPropertiesModifiersBase);

                AcidLobberPropertyModifiers otherTurretProperties = otherPropertiesModifiersBase as AcidLobberPropertyModifiers;

                if (otherTurretProperties != null)
                {
                    _ProjectileTravelSpeed.Combine(otherTurretProperties._ProjectileTravelSpeed);
                }
            }

            /// <summary>
            /// The speed is rewritten only after the base has modified the common turret values.
            /// </summary>
            public override void ModifyEmplacementProperties(EmplacementPropertiesBase propertiesBase)
            {
                base.ModifyEmplacementProperties(propertiesBase);

                AcidLobberProperties turretProperties = propertiesBase as AcidLobberProperties;

                turretProperties._ProjectileTravelSpeed = _ProjectileTravelSpeed.ModifyValue(turretProperties._ProjectileTravelSpeed);
            }
        }

        public class AcidLobberProperties : TurretProperties
        {
            public float _ProjectileTravelSpeed;

            /// <summary>
            /// values needs an existing slot at the ProjectileTravelSpeed index, since assignment
            /// through the List indexer does not add elements.
            /// </summary>
            public override void GetPropertyValues(List<float> values)
            {
                base.GetPropertyValues(values);

                values[(int)PropertyType.ProjectileTravelSpeed] = _ProjectileTravelSpeed;
            }
        }

        #endregion
    }
}
