/*
 * Keeps the medic's per-level table, indexed from level 1, with healing amount and tick delay
 * beside the coffee shock ability data. The upgrade screen gets coffee shock cooldowns from the
 * previous, current and last level. CreateSoldierPropertiesInstance supplies
 * MedicSoldierProperties, which copies the healing values from a level entry.
 * CurrentMedicSoldierProperties and the hiding GetSpecialAbilityDataForLevel give typed views of
 * base-class data, each null when the underlying object is of another type.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Our.TableEditor;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Data of the medic soldier by level; the medic heals the soldiers near him; coffee shock lowers the damage they take.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class MedicDataHandler : SoldierDataHandlerBase
	{
		private const string TAG = "MedicDataHandler: ";

		[SerializeField]
		[JsonProperty]
		public List<SoldierLevelData> _SoldierLevelData = new List<SoldierLevelData>();

		public override string GameDataTypeID { get { return "Medic"; } }

		public override string SoldierName { get { return Localisation.Get().GetString("MEDIC_NAME"); } }

		public override BuildingDataHandlerBase BuildingDataHandler { get { return GameData.Get().MedicBuildingDataHandler; } }

		public override int MaxSoldierLevel
		{
			get { return _SoldierLevelData.Count; }
			set { _SoldierLevelData.SetSize(value); }
		}

		public override SoldierLevelDataBase GetSoldierLevelDataBase(int level)
		{
			return GetSoldierLevelData(level);
		}

		public SoldierLevelData GetSoldierLevelData(int level)
		{
			return _SoldierLevelData[level - 1];
		}

		public override BuildingUpgradeGUIProperty GetSpecialAbilityUpgradeGUIProperty(int level)
		{
			BuildingUpgradeGUIProperty upgradeProperty = new BuildingUpgradeGUIProperty();
			upgradeProperty._Configuration._PropertyName = _SpecialAbilityGuiData._Header;
			upgradeProperty._Configuration._Icon = _SpecialAbilityGuiData._HeaderIcon;
			// At level 1 the previous cooldown is 0; at level 2 it is the cooldown stored at index
			// 0.
			upgradeProperty._PreviousLevelBaseValue = (level > 1) ? GetSoldierLevelData(level - 1)._CoffeeShockAbilityData._Cooldown : 0f;
			upgradeProperty._CurrentLevelBaseValue = GetSoldierLevelData(level)._CoffeeShockAbilityData._Cooldown;
			upgradeProperty._MaxLevelBaseValue = GetSoldierLevelData(MaxSoldierLevel)._CoffeeShockAbilityData._Cooldown;
			return upgradeProperty;
		}

		/// <summary>
		/// Null when the current properties were not built as MedicSoldierProperties, or are null.
		/// </summary>
		public MedicSoldierProperties CurrentMedicSoldierProperties { get { return CurrentSoldierProperties as MedicSoldierProperties; } }

		/// <summary>
		/// Hides the base method rather than overriding it, so only callers holding a
		/// MedicDataHandler reference get this typed result. The as cast gives null for data of
		/// another type.
		/// </summary>
		public new SpecialAbilityCoffeeShockData GetSpecialAbilityDataForLevel(int level)
		{
			return base.GetSpecialAbilityDataForLevel(level) as SpecialAbilityCoffeeShockData;
		}

		protected override SoldierProperties CreateSoldierPropertiesInstance()
		{
			return new MedicSoldierProperties();
		}

		[Serializable]
		public class SoldierLevelData : SoldierLevelDataBase
		{
			[SerializeField]
			[JsonProperty]
			[ExpandColumn]
			public SpecialAbilityCoffeeShockData _CoffeeShockAbilityData = new SpecialAbilityCoffeeShockData();

			[SerializeField]
			[JsonProperty]
			[IncrementedNumberColumn]
			public int _HealingPerTick;

			/// <summary>
			/// New level entries start with one second between heals.
			/// </summary>
			[SerializeField]
			[JsonProperty]
			public float _HealingTickDelaySecs = 1.0f;

			public override SpecialAbilityDataBase SpecialAbilityDataBase { get { return _CoffeeShockAbilityData; } }
		}

		public class MedicSoldierProperties : SoldierProperties
		{
			public int _HealingPerTick;
			public float _HealingTickDelaySecs;

			public override void SetValuesFromLevelData(SoldierLevelDataBase levelData)
			{
				base.SetValuesFromLevelData(levelData);
				SoldierLevelData medicLevelData = levelData as SoldierLevelData;
				_HealingPerTick = (medicLevelData != null) ? medicLevelData._HealingPerTick : 0;
				// Without a medic entry, healing is 0 and the delay is float.MaxValue, the largest
				// value a float can hold.
				_HealingTickDelaySecs = (medicLevelData != null) ? medicLevelData._HealingTickDelaySecs : float.MaxValue;
			}
		}
	}
}
