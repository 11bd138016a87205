/*
 * Configures the machine gun turret. Its levels carry only the common turret fields, and its one
 * extra value, a modifier of target movement speed, lives in the shared settings rather than in
 * the level rows. UpdateEmplacementProperties runs the base update and then copies that shared
 * value into a TurretMachinegunProperties object, so every level reports the same modifier.
 * GetPropertyValues publishes it at the SpeedModificator index. Serialization of the handler is
 * opt-in, so only its JsonProperty fields are written.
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
    public class TurretMachinegunDataHandler : TurretDataHandlerBase
    {
        private const string TAG = "TurretMachinegunDataHandler: ";

        #region FIELDS
        #endregion


        #region PROPERTIES

        /// <summary>
        /// Shared settings of the machine gun subtype. The TurretBaseProperties override returns
        /// this object, which is why the cast in UpdateEmplacementProperties succeeds.
        /// </summary>
        [SerializeField]
        [JsonProperty]
        protected TurretMachinegunBasePropertiesData _TurretBaseProperties = new TurretMachinegunBasePropertiesData();

        [JsonProperty]
        [SerializeField]
        private List<TurretLevelData> _TurretLevelData = new List<TurretLevelData>();

        #endregion // PROPERTIES 

        #region METHODS

        public TurretMachinegunDataHandler()
        {
        }

        #endregion // METHODS

        #region INITIALIZATION

        public override string GameDataTypeID { get { return "TurretMachinegun"; } }

        public override string EmplacementName { get { return Localisation.Get().GetString("TURRET_MACHINEGUN_NAME"); } }
        public override string EmplacementDescription { get { return Localisation.Get().GetString("TURRET_MACHINEGUN_DESCRIPTION"); } }

        public override void Initialize()
        {
            base.Initialize();
        }

        #endregion // INITIALIZATION

        #region GET DATA

        protected override EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
        {
            return new TurretMachinegunProperties();
        }

        protected override TurretBasePropertiesData TurretBaseProperties { get { return _TurretBaseProperties; } }

        /// <summary>
        /// Reads the value from the shared data, not from currentLevelDataBase, so the chosen level
        /// does not change it. propertiesBase must be a TurretMachinegunProperties, or the as cast
        /// leaves null and the assignment throws.
        /// </summary>
        protected override void UpdateEmplacementProperties( EmplacementLevelDataBase currentLevelDataBase,
            EmplacementPropertiesBase propertiesBase)
        {
            base.UpdateEmplacementProperties(currentLevelDataBase, propertiesBase);

            TurretMachinegunProperties turretMachinegunProperties = propertiesBase as TurretMachinegunProperties;

            turretMachinegunProperties._TargetSpeedModificator = (TurretBaseProperties as TurretMachinegunBasePropertiesData)._TargetMovementSpeedOverride;
        }


        public override int MaxEmplacementLevel { get { return _TurretLevelData.Count; } }

        /// <summary>
        /// 1-based, so level 1 is index 0. Out-of-range levels throw ArgumentOutOfRangeException.
        /// </summary>
        public override EmplacementLevelDataBase GetEmplacementLevelData(int level)
        {
            return _TurretLevelData[level - 1];
        }

        #endregion // GET DATA

        #region CLASSES AND STRUCTS

        [System.Serializable]
        public class TurretLevelData : TurretLevelDataBase
        {
        }

        [System.Serializable]
        public class TurretMachinegunBasePropertiesData : TurretBasePropertiesData
        {
            [JsonProperty]
            [UnityEngine.Tooltip("Modifier of target's movement speed.")]
            [SerializeField]
            public float _TargetMovementSpeedOverride = 1;
        }

        public class TurretMachinegunProperties : TurretProperties
        {
            public float _TargetSpeedModificator;

            /// <summary>
            /// values needs a slot at the SpeedModificator index, because the List indexer does not
            /// grow the list.
            /// </summary>
            public override void GetPropertyValues(List<float> values)
            {
                base.GetPropertyValues(values);

                values[(int)PropertyType.SpeedModificator] = _TargetSpeedModificator;
            }
        }

        #endregion
    }
}
