/*
 * Scene singleton that holds the display configurations for upgrade indicators. The first instance
 * to run Awake registers itself. Any later instance logs an error and stays unregistered. Get
 * returns null before that first Awake and after the registered instance is destroyed.
 */
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Scene configuration of the indicators shown for what a building, soldier or cover upgrade unlocks.
	/// </summary>
	public class BuildingUpgradeUnlockIndicatorsConfiguration : MonoBehaviour
	{
		private const string TAG = "BuildingUpgradeUnlockIndicatorsConfiguration: ";

		private static BuildingUpgradeUnlockIndicatorsConfiguration _Instance = null;

		public BuildingUpgradeGUIProperty.Config _ExperienceGainConfig;
		public BuildingUpgradeGUIProperty.Config _HealthUpgradeConfig;
		public BuildingUpgradeGUIProperty.Config _DamageUpgradeConfig;
		public BuildingUpgradeGUIProperty.Config _CapacityUpgradeConfig;
		public BuildingUpgradeGUIProperty.Config _SkillUpgradeConfig;
		public BuildingUpgradeGUIProperty.Config _ArmorUpgradeConfig;
		public BuildingUpgradeGUIProperty.Config _CoverCapacityUpgradeConfig;

		public static BuildingUpgradeUnlockIndicatorsConfiguration Get()
		{
			return _Instance;
		}

		protected void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
			}
		}

		protected void OnDestroy()
		{
			// Only the registered instance clears the static, so destroying a duplicate leaves the
			// registered one in place.
			if (_Instance == this)
			{
				_Instance = null;
			}
		}
	}
}
