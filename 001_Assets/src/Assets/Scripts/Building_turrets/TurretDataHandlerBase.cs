/*
 * Supplies the turret-specific layer of emplacement data: per-level damage from level rows plus
 * turret-wide values from TurretBaseProperties are copied into a TurretProperties object for each
 * level request. A subclass provides TurretBaseProperties, which holds the damage falloff over
 * distance, required power, retargeting interval and cover effectiveness shared by every level.
 * Modifiers combine and scale damage the same way traps do, and the resulting properties report
 * stat values by PropertyType and compute damage at a given distance. The player's current
 * properties live in a private field read back with a logged error if the turret is not created.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
    /// <summary>
    /// OptIn JSON keeps the grid sizes and the player's properties out of serialized data; only
    /// JsonProperty members are written.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class TurretDataHandlerBase : EmplacementDataHandlerBase
    {
        const string TAG = "TurretDataHandlerBase: ";
        public const int _MinTurrentLevel = 1;

        [JsonProperty]
        [SerializeField]
        public AIData _AIData = new AIData();

        [SerializeField]
        public int _GridSizeX = 1;
        [SerializeField]
        public int _GridSizeY = 1;

        // vars //

        private TurretProperties _PlayersTurretProperties;

        protected TurretDataHandlerBase() { }

        #region DataHandlerBase inherited properties

        public string TurretName { get { return EmplacementName; } }

        #endregion


        // methods //

        public override void Initialize()
        {
            base.Initialize();
        }

        public int MaxTurretLevel
        {
            get { return MaxEmplacementLevel; }
        }

        public bool IsTurretCreated
        {
            get { return IsEmplacementCreated; }
        }

        // properties //

        public TurretProperties PlayersTurretProperties
        {
            get
            {
                // Only logs; the possibly null field is still returned.
                if (!IsTurretCreated)
                {
                    Debug.LogError(TAG + "Accessing turret data while turret wasn't even created!");
                }

                return _PlayersTurretProperties;
            }
            private set
            {
                _PlayersTurretProperties = value;
            }
        }

        public override EmplacementPropertiesBase PlayersEmplacementProperties
        {
            get { return PlayersTurretProperties; }
            // Anything other than a TurretProperties is stored as null through the as cast.
            protected set { PlayersTurretProperties = value as TurretProperties; }
        }

        public override EmplacementPropertiesBase GetEmplacementProperties(int level)
        {
            return CalcPropertiesForLevel(level);
        }

        public TurretProperties GetTurretProperties(int level)
        {
            // Throws InvalidCastException if the base result is not a TurretProperties.
            return (TurretProperties)GetEmplacementProperties(level);
        }

        [System.Serializable]
        [TableEditorRowLevelData]
        public class TurretLevelDataBase : EmplacementLevelDataBase
        {
            [JsonProperty]
            [SerializeField]
            [Our.TableEditor.IncrementedNumberColumn]
            [Tooltip("Turret damage on this level.")]
            public int _Damage = 0;
        }

        [System.Serializable]
        public class TurretBasePropertiesData
        {
            // supposedly not to be implemented now, it should be used as an stat...
            [SerializeField]
            [JsonProperty]
            [Tooltip("Will not be implemented, attack speed is mostly animation-based and there should be only \"low/med/high\" gui label.")]
            public int _AttackSpeed = 1;
            [SerializeField]
            [JsonProperty]
            [Tooltip("Required power level to operate.")]
            public int _RequiredPowerLevel = 10;
            [JsonProperty]
            [SerializeField]
            public DamageOverDistanceList _DamageOverDistance = new DamageOverDistanceList();
            [SerializeField]
            [JsonProperty]
            [Tooltip("How fast turret finds a new target.")]
            public float _RetargetingIntervalSeconds = 5.0f;
            [JsonProperty]
            [SerializeField]
            public float _CoverReductionEffectiveness = 1.0f;
        }

        [System.Serializable]
        public class AIData
        {
            /// <summary>
            /// Each idle time defaults to a FloatRange from 1 to 2.
            /// </summary>
            [RangeLimits(0, 10)]
            [SerializeField]
            [JsonProperty]
            public FloatRange _IdleTimeToEnterCombat = new FloatRange(1, 2);
            [SerializeField]
            [RangeLimits(0, 10)]
            [JsonProperty]
            public FloatRange _IdleTimeToLeaveCombat = new FloatRange(1, 2);
            [SerializeField]
            [JsonProperty]
            [RangeLimits(0, 10)]
            public FloatRange _IdleTimeToNextShoot = new FloatRange(1, 2);
        }

        [System.Serializable]
        public class TurretPropertyModifiers : EmplacementPropertyModifiersBase
        {
            [JsonProperty]
            [SerializeField]
            public GameDataPropertyModifier _DamageModifier = new GameDataPropertyModifier();

            public override void Combine(EmplacementPropertyModifiersBase otherPropertiesModifiersBase)
            {
                base.Combine(otherPropertiesModifiersBase);

                // Expects another TurretPropertyModifiers; any other type gives null here and the
                // following dereference throws.
                var otherTypedPropertiesModifiers = otherPropertiesModifiersBase as TurretPropertyModifiers;

                _DamageModifier.Combine(otherTypedPropertiesModifiers._DamageModifier);
            }

            public override void ModifyEmplacementProperties(EmplacementPropertiesBase propertiesBase)
            {
                base.ModifyEmplacementProperties(propertiesBase);

                var turretProperties = propertiesBase as TurretProperties;

                turretProperties._Damage = _DamageModifier.ModifyValue(turretProperties._Damage);
            }
        }

        public class TurretProperties : EmplacementPropertiesBase
        {
            public int _Damage = 0;
            /// <summary>
            /// Null until UpdateEmplacementProperties assigns a clone, so MaxRange and
            /// CalcDamageOverDistance throw NullReferenceException on a properties object that has
            /// not been updated.
            /// </summary>
            public DamageOverDistanceList _DamageOverDistance = null;
            // required power level to operate
            public int _RequiredPowerLevel = 0;
            // how fast turret finds a new target
            public float _RetargetingIntervalSeconds = 0.0f;
            public float _CoverReductionEffectiveness = 1.0f;

            public int MaxRange { get { return _DamageOverDistance.MaxRange; } }

            public override void GetPropertyValues(List<float> values)
            {
                base.GetPropertyValues(values);

                // Each write needs values already sized past the PropertyType index; Range reports
                // the farthest distance that has a falloff entry.
                values[(int)PropertyType.Damage]                    = _Damage;
                values[(int)PropertyType.Power]   = _RequiredPowerLevel;
                values[(int)PropertyType.Range]         = MaxRange;
                values[(int)PropertyType.RetargetingIntervalSeconds] = _RetargetingIntervalSeconds;
            }

            public float CalcDamageOverDistance(int distance)
            {
                // Distances outside the falloff list give a multiplier of 0. Example: damage 40,
                // MinRange 1 and list [1.0, 0.5] give 40 at distance 1, 20 at distance 2 and 0 at
                // distance 3.
                return _Damage * _DamageOverDistance[distance];
            }
        }

        protected override EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
        {
            return new TurretProperties();
        }

        protected override EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance()
        {
            return new TurretPropertyModifiers();
        }

        protected override void ModifyDamageProperty(EmplacementPropertiesBase emplacementProperties, float damageModifier)
        {
            var typedTurretProperties = emplacementProperties as TurretProperties;
            // Mathf.RoundToInt rounds halves to the even integer: damage 30 scaled by 0.25 is 7.5
            // and becomes 8.
            typedTurretProperties._Damage = Mathf.RoundToInt(typedTurretProperties._Damage * damageModifier);
        }

        protected override void UpdateEmplacementProperties(EmplacementLevelDataBase currentLevelDataBase, EmplacementPropertiesBase propertiesBase)
        {
            base.UpdateEmplacementProperties(currentLevelDataBase, propertiesBase);

            var typedTurretLevelDataBase     = currentLevelDataBase as TurretLevelDataBase;
            var typedTurretPropertiesToUpdate = propertiesBase as TurretProperties;

            typedTurretPropertiesToUpdate._Damage                    = typedTurretLevelDataBase._Damage;
            // Each level gets its own copy of the falloff list, so changing one level's properties
            // does not change the base data or other levels.
            typedTurretPropertiesToUpdate._DamageOverDistance        = TurretBaseProperties._DamageOverDistance.Clone();
            // These values come from the base data, so every level shares the same power
            // requirement, retargeting interval and cover effectiveness.
            typedTurretPropertiesToUpdate._RequiredPowerLevel        = TurretBaseProperties._RequiredPowerLevel;
            typedTurretPropertiesToUpdate._RetargetingIntervalSeconds = TurretBaseProperties._RetargetingIntervalSeconds;
            typedTurretPropertiesToUpdate._CoverReductionEffectiveness = TurretBaseProperties._CoverReductionEffectiveness;
        }

        /// <summary>
        /// Implemented by each concrete turret and dereferenced on every level update, so it must
        /// not be null once levels are calculated.
        /// </summary>
        protected abstract TurretBasePropertiesData TurretBaseProperties { get; }

    }
}
