/*
 * Declares the abstract data shape for commander abilities, which the table editor and JSON save
 * data both fill. A derived ability reports its own ID and maximum level and returns one level row
 * per ability level. Each row is an AbilityLevelDataBase that holds upgrade requirements and costs
 * and exposes an AbilityPropertiesBase. The properties object writes its values by index into a
 * display list, and those indexes follow the PropertyType enum.
 */
namespace Our
{
	using System.Collections.Generic;
	using Our.TableEditor;
	using UnityEngine;
	using UnityEngine.Serialization;
	using System;
	using Newtonsoft.Json;
	
	[JsonObject(MemberSerialization.OptIn)]
	[Serializable]
	public abstract class CommanderAbilityDataBase
	{
		private const string TAG = "CommanderAbilityDataBase: ";
		/// <summary>
		/// Counts the PropertyType members through reflection, so the value is 12 for the enum as
		/// written and grows automatically when a member is added.
		/// </summary>
		public static readonly int _PropertyTypesCount = Enum.GetValues( typeof( PropertyType ) ).Length;
		
		/// <summary>
		/// The numeric values are the slot indexes that GetPropertyValues writes into: RechargeTime
		/// is 0, CommandPointsCost is 1 and AbilityRange is 5.
		/// </summary>
		public enum PropertyType
		{
			RechargeTime = 0,
			CommandPointsCost,
			Damage,
			Duration,
			DisableDuration,
			AbilityRange,
			AttackSpeedModifier,
			AttackModifier,		
			DefenseModifier,
			AmountOfRepairedHitpoints,
			MovementSpeedModifier,
			RelativeSplashDamage,
		}
		
		public abstract string			GameDataID				{ get; }
		public abstract int				MaxAbilityLevel			{ get; }
		public abstract AbilityLevelDataBase GetAbilityLevelData( int level );
		public const int	_MinAbilityLevel					= 1;
		
		[Serializable]
		public abstract class AbilityPropertiesBase
		{
			[SerializeField] [JsonProperty] [IncrementedNumberColumn]	public int _RechargeTime;
			[SerializeField] [JsonProperty] [IncrementedNumberColumn]	public int _CommandPointsCost;
			/// <summary>
			/// Both range axes carry the same earlier serialized names, so data saved under either
			/// old name fills both X and Y.
			/// </summary>
			[FormerlySerializedAs("_MaxSplashRange")] [FormerlySerializedAs("_AbilityRange")]	[SerializeField] [JsonProperty] [IncrementedNumberColumn]	public int _AbilityRangeX;
			[FormerlySerializedAs("_MaxSplashRange")] [FormerlySerializedAs("_AbilityRange")]	[SerializeField] [JsonProperty] [IncrementedNumberColumn]	public int _AbilityRangeY;
			
			/// <summary>
			/// Writes into an existing list by index, so the caller must have sized it to at least
			/// six entries. Only slots 0, 1 and 5 are set here, and the others are left as they
			/// were for overrides to fill. The int assignments depend on an implicit conversion to
			/// Value.
			/// </summary>
			public virtual void GetPropertyValues( List<PropertyIndicatorWithProgressAndValueChange.Value> values )
			{
				values[0] = _RechargeTime;
				values[1] = _CommandPointsCost;
				values[5] = new PropertyIndicatorWithProgressAndValueChange.Value( _AbilityRangeX, _AbilityRangeY );
			}
		}
		
		[Serializable]
		[TableEditorRowLevelData]
		public abstract class AbilityLevelDataBase
		{
			[FormerlySerializedAs("_RequiredArmoryBuildingLevel")][SerializeField] [JsonProperty] [IncrementedNumberColumn] 	public int _RequiredArsenalBuildingLevel;
			[SerializeField] [JsonProperty] [IncrementedNumberColumn]							public int _UpgradeTime;
			[SerializeField]								[IncrementedNumberColumn]							public int _ProvidedExperience;
			/// <summary>
			/// Created inline so a new row never holds a null cost configuration.
			/// </summary>
			[SerializeField] [JsonProperty] 								[ExpandColumn]		public BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration	_StandardUpgradeCostConfig	= new BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration();
			public abstract AbilityPropertiesBase AbilityProperties	{ get; }
		}
	}
}
