/*
 * Spawns a prefab at a marker object's position in Start and succeeds. Friendly and enemy soldiers
 * are spawned through the soldier manager with the marker's position, rotation and team, and
 * enemies are sent to cover straight away. Covers and other objects are plainly instantiated. The
 * spawned object may then be renamed, has its transform reset and is moved to the marker's
 * position.
 */
using UnityEngine;

namespace Our
{
	public class TutorialActionSpawnPrefab : TutorialActionBase 
	{
		const string TAG = "TutorialActionSpawnPrefab: ";
		
		public enum SpawnPrefabType
		{
			FriendlySoldier,
			EnemySoldier,
			Cover,
			Other
		}

		[SerializeField]
		protected SpawnPrefabType _PrefabType = SpawnPrefabType.FriendlySoldier;

		[SerializeField]
		protected GameObject _PrefabToSpawn = null;

		[SerializeField]
		protected GameObject _SpawnPosition;

		[SerializeField]
		protected string _CustomObjectName = string.Empty;

		void Start()
		{
			// Without a prefab the action logs an error and returns without setting any state.
			if(_PrefabToSpawn == null)
			{
				Debug.LogError(TAG + "SpawnPosition not specified!");
				return;
			}

			GameObject spawnedObject = null;

			if (_PrefabType == SpawnPrefabType.FriendlySoldier)
			{
				var soldier = Quanolix.Utility.GameObjectManager<Soldier, SoldierManager>.Get().SpawnSoldier(
					_PrefabToSpawn,
					_SpawnPosition.transform.position, 
					_SpawnPosition.transform.rotation, 
					Team.Friendly);

				spawnedObject = soldier.gameObject;
			} 
			else if (_PrefabType == SpawnPrefabType.EnemySoldier)
			{
				var soldier = Quanolix.Utility.GameObjectManager<Soldier, SoldierManager>.Get().SpawnSoldier(
					_PrefabToSpawn,
					_SpawnPosition.transform.position, 
					_SpawnPosition.transform.rotation, 
					Team.Enemy);

				soldier.Body.Brain.Impulses.MoveToCover();
				spawnedObject = soldier.gameObject;
			}
			else if (_PrefabType == SpawnPrefabType.Cover)
			{
				spawnedObject = Instantiate(_PrefabToSpawn);

			}
			else if (_PrefabType == SpawnPrefabType.Other)
			{
				spawnedObject = Instantiate(_PrefabToSpawn);
			}

			// An empty _CustomObjectName keeps the name Unity gave the object.
			if (_CustomObjectName.Length > 0)
				spawnedObject.name = _CustomObjectName;

			spawnedObject.transform.Reset();
			spawnedObject.transform.position = _SpawnPosition.transform.position;

			SetState (ActionState.Succeeded);
		}
	}
}
