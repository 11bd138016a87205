/*
 * Describes the cannoneer's stats per level as a table in _SoldierLevelData, serialised by both
 * Unity and Json.NET. With OptIn, Json.NET writes only members marked JsonProperty. Levels count
 * from 1, so each lookup subtracts one to index the list. The upgrade screen reads the grenade
 * cooldown of the previous, current and last level. CreateSoldierPropertiesInstance hands out
 * CannoneerProperties, whose SetValuesFromLevelData adds the splash damage from a level entry
 * after the base values.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Our.TableEditor;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Data of the cannoneer soldier by level; the cannoneer fires shells with splash damage.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class CannoneerDataHandler : SoldierDataHandlerBase
	{
		private const string TAG = "CannoneerDataHandler: ";

		[SerializeField]
		[JsonProperty]
		public List<SoldierLevelData> _SoldierLevelData = new List<SoldierLevelData>();

		public override string GameDataTypeID { get { return "Cannoneer"; } }

		public override string SoldierName { get { return Localisation.Get().GetString("CANNONEER_NAME"); } }

		public override BuildingDataHandlerBase BuildingDataHandler { get { return GameData.Get().CannoneerBuildingDataHandler; } }

		/// <summary>
		/// The level count is the list length, so an empty table reports 0.
		/// </summary>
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
			// Level 1 reads index 0; level 0 or a level above the count makes the List indexer
			// throw ArgumentOutOfRangeException.
			return _SoldierLevelData[level - 1];
		}

		public override BuildingUpgradeGUIProperty GetSpecialAbilityUpgradeGUIProperty(int level)
		{
			BuildingUpgradeGUIProperty upgradeProperty = new BuildingUpgradeGUIProperty();
			upgradeProperty._Configuration._PropertyName = _SpecialAbilityGuiData._Header;
			upgradeProperty._Configuration._Icon = _SpecialAbilityGuiData._HeaderIcon;
			// Level 1 has no earlier level, so its previous value is 0; e.g. level 3 of 5 reads
			// the cooldowns stored at indexes 1, 2 and 4.
			upgradeProperty._PreviousLevelBaseValue = (level > 1) ? GetSoldierLevelData(level - 1)._ExplosiveGrenadeAbilityData._Cooldown : 0f;
			upgradeProperty._CurrentLevelBaseValue = GetSoldierLevelData(level)._ExplosiveGrenadeAbilityData._Cooldown;
			upgradeProperty._MaxLevelBaseValue = GetSoldierLevelData(MaxSoldierLevel)._ExplosiveGrenadeAbilityData._Cooldown;
			return upgradeProperty;
		}

		protected override SoldierProperties CreateSoldierPropertiesInstance()
		{
			return new CannoneerProperties();
		}

		[Serializable]
		public class SoldierLevelData : SoldierLevelDataBase
		{
			[SerializeField]
			[JsonProperty]
			[ExpandColumn]
			public SpecialAbilityExplosiveGrenadeData _ExplosiveGrenadeAbilityData = new SpecialAbilityExplosiveGrenadeData();

			[SerializeField]
			[JsonProperty]
			[IncrementedNumberColumn]
			[Tooltip("Damage of a shell to the cells around its impact.")]
			public float _SplashDamage;

			public override SpecialAbilityDataBase SpecialAbilityDataBase { get { return _ExplosiveGrenadeAbilityData; } }
		}

		public class CannoneerProperties : SoldierProperties
		{
			public float _SplashDamage;

			public override void SetValuesFromLevelData(SoldierLevelDataBase levelData)
			{
				base.SetValuesFromLevelData(levelData);
				SoldierLevelData cannoneerLevelData = levelData as SoldierLevelData;
				// The as cast yields null for null or for an entry of another soldier type, and
				// splash damage then becomes 0.
				_SplashDamage = (cannoneerLevelData != null) ? cannoneerLevelData._SplashDamage : 0f;
			}
		}
	}
}
