/*
 * Holds the mortar turret's per-level projectile speed and splash damage coefficient, and builds
 * MortarProperties from them. The chosen row feeds UpdateEmplacementProperties, which runs the
 * base turret update and then copies both values. MortarPropertyModifiers can be merged with
 * Combine and then applied with ModifyEmplacementProperties to rescale those values.
 * GetPropertyValues writes the results at their PropertyType indices. The shared settings are a
 * plain TurretBasePropertiesData, passed to the base through the TurretBaseProperties override.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Our.TableEditor;
using UnityEngine;

#pragma warning disable CS0612 // Type or member is obsolete
namespace Our
{
    public class TurretMortarDataHandler : TurretDataHandlerBase
    {
        private const string TAG = "TurretMortarDataHandler: ";

        #region FIELDS
        #endregion

        #region PROPERTIES

        [JsonProperty]
        [SerializeField]
        protected TurretBasePropertiesData _TurretBaseProperties = new TurretBasePropertiesData();

        /// <summary>
        /// Rows in level order, with index 0 being level 1.
        /// </summary>
        [SerializeField]
        [JsonProperty]
        private List<MortarLevelData> _TurretLevelData = new List<MortarLevelData>();


        #endregion // PROPERTIES 

        #region METHODS

        public TurretMortarDataHandler()
        {
        }

        #endregion // METHODS

        #region INITIALIZATION

        public override string GameDataTypeID { get { return "TurretMortar"; } }

        public override string EmplacementName { get { return Localisation.Get().GetString("TURRET_MORTAR_NAME"); } }
        public override string EmplacementDescription { get { return Localisation.Get().GetString("TURRET_MORTAR_DESCRIPTION"); } }

        public override void Initialize()
        {
            base.Initialize();
        }

        #endregion // INITIALIZATION

        #region GET DATA

        protected override TurretBasePropertiesData TurretBaseProperties { get { return _TurretBaseProperties; } }

        public override int MaxEmplacementLevel { get { return _TurretLevelData.Count; } }

        /// <summary>
        /// Level 5 reads index 4. Values below 1 or above Count throw ArgumentOutOfRangeException.
        /// </summary>
        public override EmplacementDataHandlerBase.EmplacementLevelDataBase GetEmplacementLevelData(int level)
        {
            return _TurretLevelData[level - 1];
        }

        /// <summary>
        /// Null when the player's turret properties are of another type.
        /// </summary>
        public MortarProperties PlayerMortarProperties { get { return PlayersTurretProperties as MortarProperties; } }

        protected override EmplacementDataHandlerBase.EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
        {
            return new MortarProperties();
        }

        protected override EmplacementDataHandlerBase.EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance()
        {
            return new MortarPropertyModifiers();
        }

        /// <summary>
        /// Needs this handler's own row and properties types. The as casts give null for any other
        /// type, and the copies then throw NullReferenceException.
        /// </summary>
        protected override void UpdateEmplacementProperties( EmplacementDataHandlerBase.EmplacementLevelDataBase currentLevelDataBase,
            EmplacementDataHandlerBase.EmplacementPropertiesBase propertiesBase)
        {
            base.UpdateEmplacementProperties(currentLevelDataBase, propertiesBase);

            MortarLevelData levelData = currentLevelDataBase as MortarLevelData;
            MortarProperties properties = propertiesBase as MortarProperties;

            properties._ProjectileTravelSpeed = levelData._ProjectileTravelSpeed;
            properties._SplashDamageCoefficient = levelData._SplashDamageCoefficient;

        }

        #endregion // GET DATA

        #region CLASSES AND STRUCTS

        [System.Serializable]
        public class MortarLevelData : TurretLevelDataBase
        {
            [JsonProperty]
            [SerializeField]
            public float _ProjectileTravelSpeed;
            [SerializeField]
            [JsonProperty]
            public float _SplashDamageCoefficient;
        }

        [System.Serializable]
        public class MortarPropertyModifiers : TurretPropertyModifiers
        {
            [SerializeField]
            [JsonProperty]
            public GameDataPropertyModifier _ProjectileTravelSpeed = new GameDataPropertyModifier();
            /// <summary>
            /// Modifier for the splash coefficient, merged and applied alongside the speed
            /// modifier.
            /// </summary>
            public GameDataPropertyModifier _SplashDamageCoefficient = new GameDataPropertyModifier();
          
            /// <summary>
            /// The two mortar modifiers are merged only when the other set is a
            /// MortarPropertyModifiers; any other set contributes its base fields alone.
            /// </summary>
            public override void Combine(EmplacementPropertyModifiersBase otherPropertiesModifiersBase)
            {
                base.Combine(otherPropertiesModifiersBase);

                MortarPropertyModifiers otherTurretProperties = otherPropertiesModifiersBase as MortarPropertyModifiers;

                if (otherTurretProperties != null)
                {
                    _ProjectileTravelSpeed.Combine(otherTurretProperties._ProjectileTravelSpeed);
                    _SplashDamageCoefficient.Combine(otherTurretProperties._SplashDamageCoefficient);
                }
            }

            /// <summary>
            /// Both mortar values are rewritten after the base step, each through its own modifier.
            /// </summary>
            public override void ModifyEmplacementProperties(EmplacementPropertiesBase propertiesBase)
            {
                base.ModifyEmplacementProperties(propertiesBase);

                MortarProperties turretProperties = propertiesBase as MortarProperties;

                turretProperties._ProjectileTravelSpeed = _ProjectileTravelSpeed.ModifyValue(turretProperties._ProjectileTravelSpeed);
                turretProperties._SplashDamageCoefficient = _SplashDamageCoefficient.ModifyValue(turretProperties._SplashDamageCoefficient);
            }
        }

        public class MortarProperties : TurretProperties
        {
            public float _ProjectileTravelSpeed;
            public float _SplashDamageCoefficient;

            /// <summary>
            /// values must already reach the ProjectileTravelSpeed and SplashDamageCoefficient
            /// indices, because the List indexer overwrites entries and never appends.
            /// </summary>
            public override void GetPropertyValues(List<float> values)
            {
                base.GetPropertyValues(values);
                values[(int)PropertyType.ProjectileTravelSpeed] = _ProjectileTravelSpeed;
                values[(int)PropertyType.SplashDamageCoefficient] = _SplashDamageCoefficient;

            }
        }

        #endregion
    }

}
