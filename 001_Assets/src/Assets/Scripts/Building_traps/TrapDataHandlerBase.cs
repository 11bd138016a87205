/*
 * Supplies the trap-specific layer of emplacement data: it creates trap property and modifier
 * objects for the base handler, copies each level's damage into a properties object, and scales
 * that damage by modifiers. Level lookups go through CalcPropertiesForLevel, and the overrides
 * below fill, combine and adjust the TrapProperties instances that come back. The player's current
 * trap properties sit in a private field that is set through the base PlayersEmplacementProperties
 * setter and read back with a logged error if the trap is not created yet.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
    /// <summary>
    /// With OptIn, only members marked JsonProperty reach JSON, so the grid sizes and the player's
    /// properties stay out of it while Unity still serializes the grid sizes.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class TrapDataHandlerBase : EmplacementDataHandlerBase
    {
        const string TAG = "TrapDataHandlerBase: ";
        public const int _MinTrapLevel = 1;

        [SerializeField]
        [JsonProperty]
        public AIData _AIData = new AIData();
        [SerializeField]
        public int _GridSizeX = 1;
        [SerializeField]
        public int _GridSizeY = 1;

        private TrapProperties _PlayersTrapProperties;

        protected TrapDataHandlerBase() { }

        #region DataHandlerBase inherited properties

        public string TrapName { get { return EmplacementName; } }

        #endregion



        public override void Initialize()
        {
            base.Initialize();
        }

        public int MaxTrapLevel
        {
            get { return MaxEmplacementLevel; }
        }

        public bool IsTrapCreated
        {
            get { return IsEmplacementCreated; }
        }


        // properties //

        public TrapProperties PlayersTrapProperties
        {
            get
            {
                // The error is only logged; the field is still returned and may be null before
                // creation.
                if (!IsTrapCreated)
                {
                    Debug.LogError(TAG + "Accessing trap data while trap wasn't even created!");
                }

                return _PlayersTrapProperties;
            }
            private set
            {
                _PlayersTrapProperties = value;
            }
        }

        public override EmplacementPropertiesBase PlayersEmplacementProperties
        {
            get { return PlayersTrapProperties; }
            // A value that is not a TrapProperties is stored as null through the as cast.
            protected set { PlayersTrapProperties = value as TrapProperties; }
        }

        public override EmplacementPropertiesBase GetEmplacementProperties(int level)
        {
            return CalcPropertiesForLevel(level);
        }

        public TrapProperties GetTrapProperties(int level)
        {
            // The direct cast throws InvalidCastException if the base returns something other than
            // a TrapProperties.
            return (TrapProperties)GetEmplacementProperties(level);
        }

        [System.Serializable]
        [TableEditorRowLevelData]
        public class TrapLevelDataBase : EmplacementLevelDataBase
        {
            [JsonProperty]
            [SerializeField]
            [Our.TableEditor.IncrementedNumberColumn]
            [Tooltip("Trap damage on this level.")]
            public int _Damage = 0;
        }

        [System.Serializable]
        public class TrapBasePropertiesData
        {
        }

        [System.Serializable]
        public class AIData
        {

        }

        [System.Serializable]
        public class TrapPropertyModifiers : EmplacementPropertyModifiersBase
        {
            [JsonProperty]
            [SerializeField]
            public GameDataPropertyModifier _DamageModifier = new GameDataPropertyModifier();

            public override void Combine(EmplacementPropertyModifiersBase otherPropertiesModifiersBase)
            {
                base.Combine(otherPropertiesModifiersBase);

                // The other modifiers must be TrapPropertyModifiers; for any other type the as
                // cast gives null and the next line throws.
                var otherTypedPropertiesModifiers = otherPropertiesModifiersBase as TrapPropertyModifiers;

                _DamageModifier.Combine(otherTypedPropertiesModifiers._DamageModifier);
            }

            public override void ModifyEmplacementProperties(EmplacementPropertiesBase propertiesBase)
            {
                base.ModifyEmplacementProperties(propertiesBase);

                var trapProperties = propertiesBase as TrapProperties;

                trapProperties._Damage = _DamageModifier.ModifyValue(trapProperties._Damage);
            }
        }

        public class TrapProperties : EmplacementPropertiesBase
        {
            public int _Damage = 0;

            public override void GetPropertyValues(List<float> values)
            {
                base.GetPropertyValues(values);

                // values must already hold an entry at the Damage index, since the list indexer
                // does not grow the list.
                values[(int)PropertyType.Damage]              = _Damage;
            }
        }

        protected override EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
        {
            return new TrapProperties();
        }

        protected override EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance()
        {
            return new TrapPropertyModifiers();
        }

        protected override void ModifyDamageProperty(EmplacementPropertiesBase emplacementProperties, float damageModifier)
        {
            var typedTrapProperties = emplacementProperties as TrapProperties;
            // Mathf.RoundToInt rounds halves to the even integer: damage 10 with modifier 1.25
            // gives 12.5 and becomes 12, while modifier 1.5 gives exactly 15.
            typedTrapProperties._Damage = Mathf.RoundToInt(typedTrapProperties._Damage * damageModifier);
        }

        protected override void UpdateEmplacementProperties(EmplacementLevelDataBase currentLevelDataBase, EmplacementPropertiesBase propertiesBase)
        {
            base.UpdateEmplacementProperties(currentLevelDataBase, propertiesBase);

            var typedTrapLevelDataBase     = currentLevelDataBase as TrapLevelDataBase;
            var typedTrapPropertiesToUpdate = propertiesBase as TrapProperties;

            // Runs after the base update, so the level row's damage is what remains in _Damage.
            typedTrapPropertiesToUpdate._Damage = typedTrapLevelDataBase._Damage;
        }
    }
}
