/*
 * Specialises the emplacement data handler for power generators. Each level row adds power and an
 * X/Y range to the emplacement level data. The base class builds a property object through
 * CreateEmplacementPropertiesInstance and fills it through UpdateEmplacementProperties. The
 * overrides here make that object a PowerGeneratorProperties and copy the three values into it.
 * GetPropertyValues then exposes power and a combined range in fixed slots of a value list.
 */
using System.Collections.Generic;

using UnityEngine;


namespace Our
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public abstract class PowerGeneratorDataHandlerBase : EmplacementDataHandlerBase
    {
        private const string TAG = "PowerGeneratorDataHandlerBase: ";

        // ----------------------------------------------------------------------------------------

        public const int _MinPowerGeneratorLevel = 1;
        
        // ----------------------------------------------------------------------------------------

        [System.Serializable]
        [TableEditorRowLevelDataAttribute] // marks the following class as a level data provider class for the table editor
        public class PowerGeneratorLevelDataBase : EmplacementLevelDataBase
        {
            /// <summary>
            /// Power for this level, copied unchanged into PowerGeneratorProperties._Power.
            /// </summary>
            [Newtonsoft.Json.JsonProperty]
            [SerializeField]
            [Our.TableEditor.IncrementedNumberColumn]
            [Tooltip("Power generator power on this level.")]
            public int _Power;

            /// <summary>
            /// Horizontal range component. The GUI shows it combined with _RangeY rather than on
            /// its own.
            /// </summary>
            [Newtonsoft.Json.JsonProperty]
            [SerializeField]
            [Our.TableEditor.IncrementedNumberColumn]
            [Tooltip("Power generator range on this level.")]
            public int _RangeX;
            
            /// <summary>
            /// Vertical range component, combined with _RangeX by CalcRangeValueForGui.
            /// </summary>
            [Newtonsoft.Json.JsonProperty]
            [SerializeField]
            [Our.TableEditor.IncrementedNumberColumn]
            [Tooltip("Power generator range on this level.")]
            public int _RangeY;
        }

        // ----------------------------------------------------------------------------------------

        [SerializeField]
        public int _GridSizeX = 1;
        [SerializeField]
        public int _GridSizeY = 1;

        // ----------------------------------------------------------------------------------------

        public class PowerGeneratorProperties : EmplacementPropertiesBase
        {
            /// <summary>
            /// Filled from the current level's row by UpdateEmplacementProperties.
            /// </summary>
            public int _Power;
            
            public int _RangeX;
            public int _RangeY;

            public PowerGeneratorProperties()
            {
            }

            public float CalcRangeValueForGui()
            {
                // Length of the diagonal formed by the two ranges. With _RangeX 3 and _RangeY 4,
                // the result is 5.
                return Mathf.Sqrt(_RangeX * _RangeX + _RangeY * _RangeY);
            }
            
            public override void GetPropertyValues(List<float> values)
            {
                // The base class fills the list first. The two writes below then overwrite slots 3
                // and 2, so the list must already hold at least four entries, or the indexer
                // throws.
                base.GetPropertyValues(values);
                
                values[3] = _Power;
                values[2] = CalcRangeValueForGui();
			}
        }

        // ========================================================================================

        protected PowerGeneratorDataHandlerBase()
        {
        }

        // ========================================================================================
        // Properties
        // ========================================================================================

        public string PowerGeneratorName
		{
			get { return EmplacementName; }
		}
			
        // ----------------------------------------------------------------------------------------

        public override void Initialize()
		{
			base.Initialize();
		}

        // ----------------------------------------------------------------------------------------

		public int MaxPowerGeneratorLevel
		{
			get { return MaxEmplacementLevel; }
		}

        // ========================================================================================

        public bool IsPowerGeneratorCreated
        {
            get { return base.IsEmplacementCreated; }
        }

        // ========================================================================================

		private PowerGeneratorProperties _PlayersPowerGeneratorProperties;
        
		public PowerGeneratorProperties PlayersPowerGeneratorProperties
		{
			get
			{
				// The error is only logged, and the backing field is still returned, which may be
				// null.
				if(!this.IsPowerGeneratorCreated)
				{
					Debug.LogError(TAG + "Accessing power generator properties while it wasn't even created!");
				}
				
				return _PlayersPowerGeneratorProperties;
			}
			
			private set
			{
				_PlayersPowerGeneratorProperties = value;
			}
		}

        // ----------------------------------------------------------------------------------------

        public override EmplacementPropertiesBase PlayersEmplacementProperties
        {
            get { return PlayersPowerGeneratorProperties; }
            
            protected set
            {
                // A value that is not a PowerGeneratorProperties is stored as null by this cast.
                PlayersPowerGeneratorProperties = value as PowerGeneratorProperties;
            }
        }
        
        // ========================================================================================

        public override EmplacementPropertiesBase GetEmplacementProperties(int level)
		{
			return CalcPropertiesForLevel(level);
        }


        // ========================================================================================

        public PowerGeneratorProperties GetPowerGeneratorProperties(int level)
        {
            // This is a direct cast, so any other properties type throws InvalidCastException
            // instead of returning null.
            return (PowerGeneratorProperties)GetEmplacementProperties(level);
        }
        

        // ========================================================================================
        // Methods
        // ========================================================================================

        protected override EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
		{
			// Makes the base class create the generator-specific properties type, which the casts
			// in this class depend on.
			return new PowerGeneratorProperties();
        }


        // ========================================================================================

        protected override EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance()
        {
            // Generators use the plain base modifiers type and add no modifiers of their own.
            return new EmplacementPropertyModifiersBase();
        }


        // ========================================================================================

		protected override void ModifyDamageProperty(EmplacementPropertiesBase emplacementProperties, float damageModifier) 
		{
		}

        // ========================================================================================

        protected override void UpdateEmplacementProperties(EmplacementLevelDataBase currentLevelDataBase, EmplacementPropertiesBase propertiesBase)
        {
            // The base class fills the shared emplacement fields first. The generator fields are
            // then added on top.
            base.UpdateEmplacementProperties(currentLevelDataBase, propertiesBase);

            // Expects the level row to be a PowerGeneratorLevelDataBase and the properties object
            // to come from CreateEmplacementPropertiesInstance. Any other type gives null here,
            // and the copies below throw.
            PowerGeneratorLevelDataBase currentPowerGeneratorLevelDataBase = currentLevelDataBase as PowerGeneratorLevelDataBase;
            PowerGeneratorProperties powerGeneratorProperties = propertiesBase as PowerGeneratorProperties;
            
            powerGeneratorProperties._Power = currentPowerGeneratorLevelDataBase._Power;
            powerGeneratorProperties._RangeX = currentPowerGeneratorLevelDataBase._RangeX;
            powerGeneratorProperties._RangeY = currentPowerGeneratorLevelDataBase._RangeY;
        }
	}
}
