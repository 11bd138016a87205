/*
 * Marks spawn locations with a team and lets each one report whether its mesh bounds fall inside
 * the combat camera's view. A manager picks one of a team's spawn points at random from its
 * managed object list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	public class SpawnPoint : MonoBehaviour
	{
		public Team team;

		public bool IsVisible()
		{
			Plane[] frustumPlanes = CombatCameraController.Get().FrustumPlanes;

			Renderer rend = GetComponentInChildren<MeshRenderer>();

			return GeometryUtility.TestPlanesAABB(frustumPlanes, rend.bounds);
		}
	}

	public class SpawnPointManager : Quanolix.Utility.GameObjectManager<SpawnPoint, SpawnPointManager>
	{
		protected override string TAG()
		{
			return "SpawnPointManager: ";
		}
		
		protected override void Awake()
		{
			base.Awake();

			GameObjectTag = "Respawn";
		}

		public SpawnPoint FindSpawnPoint(Team team)
		{
			List<SpawnPoint> availableSpawnPoints = new List<SpawnPoint>();

			for (int t = 0; t < ObjectList.Count; t++)
			{
				if (ObjectList[t].team == team)
				{
					availableSpawnPoints.Add(ObjectList[t]);
				}
			}

			if (availableSpawnPoints.Count < 1)
			{
				Debug.LogError(TAG() + "No spawnpoints available!");
				return null;
			}

			// The int overload of Random.Range excludes the upper bound, so the index is always
			// valid.
			int spawnPointIndex = Random.Range(0, availableSpawnPoints.Count);

			return availableSpawnPoints[spawnPointIndex];
		}
	}
}
