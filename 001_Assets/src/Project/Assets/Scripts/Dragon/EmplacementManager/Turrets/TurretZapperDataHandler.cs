using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
    /// <summary>
    /// Data handler for TurretZapperDataHandler type.
    /// </summary>
    public class TurretZapperDataHandler : TurretDataHandlerBase
    {
        //-----------------------------------------
        // CONST & DEFINES

        private const string TAG = "TurretZapperDataHandler: ";

        //-----------------------------------------
        // STATIC / FINAL PROPERTIES

        public override string GameDataTypeID
        {
            get { return "TurretZapper"; }
        }

        public override string EmplacementName
        {
            // The name is looked up again on every read and is not cached.
            get { return Localisation.Get().GetString("TURRET_ZAPPER_NAME"); }
        }

        public override string EmplacementDescription
        {
            get { return Localisation.Get().GetString("TURRET_ZAPPER_DESCRIPTION"); }
        }

        //-----------------------------------------
        // PUBLIC METHODS

        public override void Initialize()
        {
            base.Initialize();
        }

        //-----------------------------------------
        // MEMBERS / PROPERTIES HOOKS

        // Base properties data defining handle properties.

        [SerializeField, JsonPropertyAttribute]
        protected TurretZapperBasePropertiesData _TurretBaseProperties = new TurretZapperBasePropertiesData();

        /// <summary>
        /// This returns the field typed as TurretZapperBasePropertiesData, which is what lets the
        /// cast in UpdateEmplacementProperties succeed.
        /// </summary>
        protected override TurretBasePropertiesData TurretBaseProperties
        {
            get
            {
                return _TurretBaseProperties;
            }
        }

        /// Data model containing turret level data.

        [SerializeField, JsonPropertyAttribute]
        private List<TurretLevelData> _TurretLevelData = new List<TurretLevelData>();

        //-----------------------------------------
        // INNER TYPES

        /// <summary>
        /// A single attack phase on the Zapper turret.
        /// </summary>
        [Serializable]
        public class ZapperAttackPhaseData
        {
            /// <summary>
            /// Cell search range for this attack phase.
            /// </summary>
            [SerializeField, JsonPropertyAttribute, Tooltip("Cell search range for this attack phase.")]
            public int _MaxTargetCellDistance = 1;

            /// <summary>
            /// Delay in seconds before the next phase is started.
            /// </summary>
            [SerializeField, JsonPropertyAttribute, Tooltip("Delay in seconds before the next phase is started.")]
            public float _PhaseDelaySeconds = 0.5f;

            /// <summary>
            /// Coefficient of base damage specifing amount of damage inflicted during this phase.
            /// </summary>
            [SerializeField, JsonPropertyAttribute, Tooltip("Coefficient of base damage specifing amount of damage inflicted during this phase.")]
            public float _DamageModifier = 0.5f;
        }

        /// <summary>
        /// Level data on the TURRET_ZAPPER handle.
        /// </summary>
        [Serializable]
        public class TurretLevelData : TurretLevelDataBase
        {
        }

        /// <summary>
        /// Serializable class containing handle own properties.
        /// </summary>
        [Serializable]
        public class TurretZapperBasePropertiesData : TurretBasePropertiesData
        {
            /// <summary>
            /// Secondary attack phases following the primary attack.
            /// </summary>
            [SerializeField, JsonPropertyAttribute, Tooltip("Modifier of target's movement speed.")]
            public List<ZapperAttackPhaseData> _SecondaryAttackPhases = new List<ZapperAttackPhaseData>();
        }

        /// <summary>
        /// Instance of concrete properties of this emplacement type.
        /// </summary>
        public class TurretZapperProperties : TurretProperties
        {
            /// <summary>
            /// This stays null until UpdateEmplacementProperties fills it.
            /// </summary>
            public List<ZapperAttackPhaseData> _SecondaryAttackPhases = null;

            public override void GetPropertyValues(List<float> values)
            {
                // No zapper-specific values are added, so the secondary phases are absent from
                // this list.
                base.GetPropertyValues(values);
            }
        }

        /// <summary>
        /// The instance must be a TurretZapperProperties, because UpdateEmplacementProperties casts
        /// to that type.
        /// </summary>
        protected override EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
        {
            return new TurretZapperProperties();
        }

        protected override void UpdateEmplacementProperties(EmplacementLevelDataBase currentLevelDataBase, EmplacementPropertiesBase propertiesBase)
        {
            // The base runs first, so the shared turret values are filled before the zapper
            // phases.
            base.UpdateEmplacementProperties(currentLevelDataBase, propertiesBase);

            var properties = propertiesBase as TurretZapperProperties;           
            // Each properties instance gets its own list, so adding or removing phases there
            // leaves the handler's data alone. The phase objects inside are still shared, though.
            // If propertiesBase is not a TurretZapperProperties, the cast yields null and this
            // line throws.
            properties._SecondaryAttackPhases = new List<ZapperAttackPhaseData>((TurretBaseProperties as TurretZapperBasePropertiesData)._SecondaryAttackPhases);
        }

        //-----------------------------------------
        // PUBLIC INTERFACE

        public override int MaxEmplacementLevel
        {
            // There is one level per entry, so an empty list gives a maximum level of 0.
            get { return _TurretLevelData.Count; }
        }

        public override EmplacementLevelDataBase GetEmplacementLevelData(int level)
        {
            // Levels are 1-based, so level 1 reads index 0 and valid levels run from 1 to
            // MaxEmplacementLevel. Level 0 or anything above the list count throws
            // ArgumentOutOfRangeException.
            return _TurretLevelData[level - 1];
        }
    }
}
