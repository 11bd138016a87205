/*
 * Holds the engineer's per-level table, indexed from level 1, and feeds the upgrade screen with
 * the static shock ability's cooldowns. Unlike the cannoneer and medic handlers it adds no
 * properties class of its own. Its SoldierLevelData exposes the static shock data as the level's
 * generic special ability data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Our.TableEditor;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Data of the engineer soldier by level; the engineer throws static shock grenades.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class EngineerDataHandler : SoldierDataHandlerBase
	{
		private const string TAG = "EngineerDataHandler: ";

		[SerializeField]
		[JsonProperty]
		public List<SoldierLevelData> _SoldierLevelData = new List<SoldierLevelData>();

		public override string GameDataTypeID { get { return "Engineer"; } }

		public override string SoldierName { get { return Localisation.Get().GetString("ENGINEER_NAME"); } }

		public override BuildingDataHandlerBase BuildingDataHandler { get { return GameData.Get().EngineerBuildingDataHandler; } }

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
			// Level n is stored at index n - 1, and an out-of-range level throws from the List
			// indexer.
			return _SoldierLevelData[level - 1];
		}

		public override BuildingUpgradeGUIProperty GetSpecialAbilityUpgradeGUIProperty(int level)
		{
			BuildingUpgradeGUIProperty upgradeProperty = new BuildingUpgradeGUIProperty();
			upgradeProperty._Configuration._PropertyName = _SpecialAbilityGuiData._Header;
			upgradeProperty._Configuration._Icon = _SpecialAbilityGuiData._HeaderIcon;
			upgradeProperty._PreviousLevelBaseValue = (level > 1) ? GetSoldierLevelData(level - 1)._StaticShockAbilityData._Cooldown : 0f;
			upgradeProperty._CurrentLevelBaseValue = GetSoldierLevelData(level)._StaticShockAbilityData._Cooldown;
			// The max value comes from the last entry, so with an empty table MaxSoldierLevel is
			// 0, this reads index -1 and throws.
			upgradeProperty._MaxLevelBaseValue = GetSoldierLevelData(MaxSoldierLevel)._StaticShockAbilityData._Cooldown;
			return upgradeProperty;
		}

		[Serializable]
		public class SoldierLevelData : SoldierLevelDataBase
		{
			[SerializeField]
			[JsonProperty]
			[ExpandColumn]
			public SpecialAbilityStaticShockData _StaticShockAbilityData = new SpecialAbilityStaticShockData();

			/// <summary>
			/// Callers holding only the base type reach the static shock data through this
			/// override.
			/// </summary>
			public override SpecialAbilityDataBase SpecialAbilityDataBase { get { return _StaticShockAbilityData; } }
		}
	}
}
