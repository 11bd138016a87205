/*
 * Holds the registry of Soldier objects through its GameObjectManager base and answers spawn and
 * query requests about them. Spawning instantiates a prefab at a given pose or at a team spawn
 * point, sets the team and registers the soldier. Each frame, while the combat scene has an active
 * special ability, it lets every soldier update its selection for it. The query methods filter the
 * soldier list by type, team, targetability, distance, grid range or direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quanolix.Utility;

namespace Our
{
	public class SoldierManager : GameObjectManager<Soldier, SoldierManager> 
	{
		protected override string TAG()
		{
			return "SoldierManager: ";
		}

		public List<Soldier> AllSoldiers 
		{
			get
			{
				return ObjectList;
			}
			
		}

		protected override void Awake()
		{
			base.Awake();
			GameObjectTag = "Soldier";
		}

		private void Update()
		{
			UpdateSpecialAbilitySelection();
		}

		public void UpdateSpecialAbilitySelection()
		{
			CombatSceneController controller = CombatSceneController.Get();
			
			if(controller.ActiveSpecialAbility != null)
			{
				foreach(Soldier soldier in this.AllSoldiers)
				{
					soldier.UpdateSpecialAbilitySelection(controller);
				}
			}
		}

		public Soldier SpawnSoldier(GameObject prefab, Team team)
		{
			return SpawnSoldier(prefab, null, team);
		}

		protected Soldier SpawnSoldier(GameObject prefab, SpawnPoint spawnPoint, Team team)
		{
			// With no spawn point given, one is requested for the team; its transform is read
			// next, so the lookup has to return one.
			if(spawnPoint == null)
			{
				spawnPoint = SpawnPointManager.Get().FindSpawnPoint(team);
			}

			return SpawnSoldier(prefab, spawnPoint.transform.position, spawnPoint.transform.rotation, team);
		}

		public Soldier SpawnSoldier(GameObject prefab, Vector3 position, Quaternion rotation, Team team)
		{
			Soldier soldier = null;

			GameObject soldierGameObject = (UnityEngine.Object.Instantiate(prefab, position, rotation) as GameObject);
			if(soldierGameObject != null)
			{
				
				soldier = soldierGameObject.GetComponent<Soldier>();

				// A prefab without a Soldier component logs an error, and null is returned without
				// registering anything.
				if(soldier == null)
				{
					Debug.LogError(TAG() + "Unable to spawn a new soldier because the Soldier componnent was not found in prefab " + prefab.name);
					return null;
				}

				// The team is assigned before registration, so the soldier already belongs to its
				// team when it is added.
				soldier.Team = team;

				Register(soldier);

				Debug.Log(TAG() + "Soldier " + prefab.name + " spawned.");

				return soldier;
			}
			return null;
		}


		public List<Soldier> GetSoldiers(SoldierType type, Team team)
		{
			List<Soldier> list = new List<Soldier>();
			for(int i = 0; i < AllSoldiers.Count; i++)
			{
				// SoldierType.None and Team.None act as wildcards: (None, None) returns every
				// soldier, and (type, None) returns that type from every team.
				if(AllSoldiers[i].SoldierType == type || type == SoldierType.None)
				{
					if(AllSoldiers[i].Team == team || team == Team.None)
					{
						list.Add(AllSoldiers[i]);
					}
				}
			}
			return list;
		}

		public void GetValidTargets(MonoBehaviour instigator, ref List<Soldier> validTargets)
		{
			// The caller's list is cleared and refilled, so one list can be reused across calls.
			validTargets.Clear();

			EffectOverTimeTaunted taunted = null;

			var damageReceiver = instigator as IDamageReceiver;

			if(damageReceiver != null)
			{
				taunted = damageReceiver.GetActionCentral().GetActiveAction<EffectOverTimeTaunted>();
			}

			// A taunted instigator gets only its taunter as a target, and that soldier is added
			// without the IsTargetable check.
			if(taunted != null)
			{
				validTargets.Add(taunted.TauntedBy);
				return;
			}

			foreach(Soldier soldier in AllSoldiers)
			{
				if(!soldier.IsTargetable())
				{
					continue;
				}
				validTargets.Add(soldier);
			}
		}

		public List<Soldier> GetSoldiersInRange(Vector3 position, float range)
		{
			List<Soldier> list = new List<Soldier>();

			// Comparing squared distances avoids a square root per soldier: range 3 compares
			// against 9, and a soldier exactly at range is left out.
			float sqrRange = range*range;

			foreach(Soldier soldier in ObjectList){
				float magnitude = (position - soldier.transform.position).sqrMagnitude;
				
				if(magnitude < sqrRange)
				{
					list.Add(soldier);
				}
			}
			return list;
		}

		public List<Soldier> GetSoldiersWithinBorders(Team team, int minGridIndex, int maxGridIndex)
		{
			List<Soldier> list = new List<Soldier>();

			foreach(Soldier soldier in AllSoldiers)
			{
				Vector2 soldierGridIndex = soldier.GetGridIndex();

				// Only the grid X index is compared, inclusive at both ends, and Team.None keeps
				// every team. Example: min 2 and max 4 keep x values 2, 3 and 4.
				if((team != Team.None && soldier.Team != team) || (soldierGridIndex.x < minGridIndex) || (soldierGridIndex.x > maxGridIndex))
				{
					continue;
				}

				list.Add(soldier);
			}

			return list;
		}

		public List<Soldier> GetSoldiersInGridRange(Vector3 position, int gridRangeX, int gridRangeY)
		{
			return GetSoldiersInGridRange(Team.None, position, gridRangeX, gridRangeY);
		}

		public List<Soldier> GetSoldiersInGridRange(Team team, Vector3 position, int gridRangeX, int gridRangeY)
		{
			List<Soldier> list = new List<Soldier>();

			// Without an active grid no cell size exists, so an empty list is returned.
			if(CombatSceneController.Get().ActiveGrid == null) 
			{
				return list;
			}

			// The range is a box measured in cells: width times gridRangeX on X, and depth times
			// gridRangeY on Z.
			float cellSizeX = CombatSceneController.Get().ActiveGrid.CellInfo.CellWorldSizeX * gridRangeX;
			float cellSizeZ = CombatSceneController.Get().ActiveGrid.CellInfo.CellWorldSizeZ * gridRangeY;

			foreach(Soldier soldier in AllSoldiers){

				if(soldier == null || soldier.IsDead())
				{
					continue;
				}

				if(team != Team.None && soldier.Team != team)
				{
					continue;
				}

				Vector3 posDiff = soldier.transform.position - position;
				posDiff.x = Mathf.Abs(posDiff.x);
				posDiff.z = Mathf.Abs(posDiff.z);

				// The comparison is strict: with a cell width of 2 and gridRangeX 1, a soldier
				// exactly 2 units away on X is excluded.
				if(posDiff.x < cellSizeX && posDiff.z < cellSizeZ)
				{
					list.Add(soldier);
				}
			}

			return list;
		}

		public Soldier GetFurthestSoldierInDirection(Vector3 origin, Vector3 direction, Team team)
		{
			direction.Normalize();

			float maxDistance = float.MinValue;

			Soldier maxDistanceSoldier = null;

			foreach(Soldier soldier in AllSoldiers){
			
				if(soldier.Team == team)
				{
					// For each soldier on the team, a plane through that soldier with the
					// direction as its normal gives the origin's distance along the direction. The
					// absolute value is used, so a soldier behind the origin can also count as
					// farthest.
					Plane plane = new Plane(direction, soldier.transform.position);
					float distance = Mathf.Abs(plane.GetDistanceToPoint(origin));
					
					if(distance > maxDistance)
					{
						maxDistance = distance;
						maxDistanceSoldier = soldier;
					}
				}
				
			}
			// Null when no soldier belongs to the team.
			return maxDistanceSoldier;
		}

	}
}
