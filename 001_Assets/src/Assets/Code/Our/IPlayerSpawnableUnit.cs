/*
 * Contract for a unit the player can spawn. It exposes an icon, an availability flag, a command
 * point cost, health and strength values for display, the remaining count and the prefab to spawn.
 */
using UnityEngine;

namespace Our{
	public interface IPlayerSpawnableUnit
	{
		Sprite SpawnableUnitIcon { get; }
		bool IsSpawnableUnitAvailable { get; }
		int SpawnableUnitCommandsPointCost { get; }
		int SpawnableUnitMaxHealthGuiValue { get; }
		int SpawnableUnitStrengthGuiValue { get; }
        int RemainingUnits { get; }

        GameObject GetSpawnableUnitPrefab();
    }
}
