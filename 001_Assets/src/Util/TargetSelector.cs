/*
 * Picks attack and heal targets using static lists shared by all calls, so every public query
 * clears and refills _SelectedTargets. For a soldier instigator, FindTargets tries categories in a
 * fixed order and stops at the first that yields anything: the priority target, then turrets in
 * range, then uncompleted objectives, then power generators. Other instigators get the soldiers
 * from SoldierManager's valid targets that they can damage. An optional validator filters the
 * result, and FindTarget sorts it with TargetSorter and returns the last, best entry.
 * FindHealTargets instead gathers soldiers in range below full health, drops the instigator, and
 * copies the rest into a new list.
 */
using Quanolix.Utility;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	public class TargetSelector
	{
		const string TAG = "TargetSelector: ";

		/// <summary>
		/// Set through PriorityTarget and considered first for every soldier instigator, but only
		/// while it is an IDamageReceiver.
		/// </summary>
		private static MonoBehaviour _SoldiersPriorityTarget = null;

		/// <summary>
		/// Scratch lists shared by all calls; their contents only hold until the next query.
		/// </summary>
		private static List<Soldier>						_ValidTargets		= new List<Soldier>();
		private static List<TargetSorter.TargetInfo>		_SelectedTargets	= new List<TargetSorter.TargetInfo>();
		private static TargetSorter							_TargetSorter		= new TargetSorter();
		private static List<TurretBase>						_TurretTargets		= new List<TurretBase>();
		private static List<PowerGeneratorBase>				_PowerSupplyTargets = new List<PowerGeneratorBase>();

		/// <summary>
		/// Result handed to callers, carrying only the target and grid distance from the internal
		/// sorter entry.
		/// </summary>
		public class TargetInfo
		{
			public MonoBehaviour _Target;
			public int _Distance;

			public TargetInfo(MonoBehaviour target, int distance)
			{
				_Target = target;
				_Distance = distance;
			}
		}

		internal class TargetSorter : IComparer<TargetSorter.TargetInfo>
		{
			internal struct TargetInfo
			{
				public MonoBehaviour _Target;
				public int _Score;
				public int _Distance;
				public int _AbsolutePriority;
			}

			/// <summary>
			/// Sorting ascending puts the best target last. A lower distance minus priority sorts
			/// later, and ties are broken by score plus priority. Example: t1 at distance 2 and t2
			/// at distance 5, both with priority 0, give 5 - 2 = 3 &gt; 0, so the nearer t1 sorts
			/// after t2. An entry with priority 1000 at distance 3 has key -997 and sorts after
			/// every entry at an ordinary distance.
			/// </summary>
			public int Compare(TargetInfo t1, TargetInfo t2)
			{
				int distanceDiff = (t2._Distance - t2._AbsolutePriority) - (t1._Distance - t1._AbsolutePriority);
				if (distanceDiff == 0)
				{
					return (t1._Score + t1._AbsolutePriority) - (t2._Score + t2._AbsolutePriority);
				}

				return distanceDiff;
			}
		}

		//=====================================
		// Public
		//=====================================
		public static bool IsValidTarget(MonoBehaviour instigator, MonoBehaviour checkedTarget, TargetValidatorDelegate targetValidator)
		{
			if (FindTargets(instigator, targetValidator))
			{
				// Runs the full search and then checks whether the given target is among the
				// results.
				return _SelectedTargets.FindIndex(t => t._Target == checkedTarget).IsValidIndex();
			}

			return false;
		}

		public static bool IsValidTarget(MonoBehaviour instigator, MonoBehaviour checkedTarget)
		{
			return IsValidTarget(instigator, checkedTarget, null);
		}
		
		public static TargetInfo FindTarget(MonoBehaviour instigator, TargetValidatorDelegate targetValidator)
		{
			if (!FindTargets(instigator, targetValidator))
				return null;
		
			_SelectedTargets.Sort(_TargetSorter);
		
			// Only reached when FindTargets returned true, so the list holds at least one entry.
			return CreateTarget(_SelectedTargets[_SelectedTargets.Count - 1]);
		}
		
		public static TargetInfo FindTarget(MonoBehaviour instigator)
		{
			return FindTarget(instigator, null);
		}

		public static List<TargetInfo> FindHealTargets(MonoBehaviour instigator, int range)
		{
			// FindSoldierTargetsForHeal only appends, so the list has to be cleared here first.
			_SelectedTargets.Clear();
			if (!FindSoldierTargetsForHeal(instigator, range))
				return null;

			// Drops the instigator's own entry; the break stops after the first match.
			for (int i = 0; i < _SelectedTargets.Count; i++)
			{
				if (_SelectedTargets[i]._Target == instigator)
				{
					_SelectedTargets.RemoveAt(i);
					break;
				}
			}

			List<TargetInfo> targets = null;
			// When the instigator was the only match, null is returned rather than an empty list,
			// matching the early return above.
			if (_SelectedTargets.Count > 0)
			{ 
				targets = new List<TargetInfo>();
				_SelectedTargets.ForEach(t => { targets.Add(CreateTarget(t)); });
			}

			return targets;
		}

		public static MonoBehaviour PriorityTarget
		{
			set { _SoldiersPriorityTarget = value; }
			get { return _SoldiersPriorityTarget; }
		}
		
		public delegate bool TargetValidatorDelegate(MonoBehaviour target);

		//=====================================
		// Private
		//=====================================

		private static bool FindTargets(MonoBehaviour instigator, TargetValidatorDelegate targetValidator)
		{
			_SelectedTargets.Clear();

			Soldier soldierInstigator = instigator as Soldier;
			if (soldierInstigator == null)
			{
				FindSoldierTargets(instigator);
			}
			else
			{
				// Each category is searched only when the previous one found nothing, so the list
				// holds entries from a single category.
				if (!FindSoldiersPriorityTarget(soldierInstigator))
				if (!FindTurretTargets(soldierInstigator))
				if (!FindDestructibleObjectives(soldierInstigator))
				{
					FindPowerSupplyTargets(soldierInstigator);
				}
			}

			if (targetValidator != null)
			{
				// The index only advances on kept entries, because RemoveAt shifts the next entry
				// into slot i.
				for (int i = 0; i < _SelectedTargets.Count;)
				{
					if (targetValidator(_SelectedTargets[i]._Target))
					{
						++i;
					}
					else
					{
						_SelectedTargets.RemoveAt(i);
					}
				}
			}

			// This is also false when the validator removed every entry.
			return _SelectedTargets.IsEmptyOrNull() == false;
		}

		/// <summary>
		/// Score is priority times (2 - relHealth), rounded up. Priority 100 at 0.25 health gives
		/// 100 + 75 = 175, full health gives the bare priority, and priority 0 always gives 0.
		/// </summary>
		private static int ScoreTarget (MonoBehaviour target, int priority, float relHealth)
		{
			float score	= 0.0f;

			float relDamage	= 1.0f - relHealth;
			
			score = priority + priority * relDamage;

			return Mathf.CeilToInt(score);
		}

		private static TargetInfo CreateTarget(TargetSorter.TargetInfo info)
		{
			return new TargetInfo(info._Target, info._Distance);
		}

		private static bool FindSoldierTargets(MonoBehaviour instigator)
		{
			if (instigator == null)
			{
				Debug.LogError(TAG + "Provided insitagtor is not valid");
			}

			IDamager damager = instigator as IDamager;

			if (damager != null)
			{
				SoldierManager.Get().GetValidTargets(instigator, ref _ValidTargets);

				foreach (Soldier target in _ValidTargets)
				{
					// Targets for which the damager's GetDamageOverDistance is not above zero are
					// skipped.
					float damageOverDistance = damager.GetDamageOverDistance(target);

					if (damageOverDistance > 0)
					{
						float relHealth = target.GetRelativeHealth();
						// Base priority 100, so between soldiers at equal distance the more
						// damaged one scores higher.
						int score = ScoreTarget(target, 100, relHealth);

						TargetSorter.TargetInfo targetInfo;
						targetInfo._Target			= target;
						targetInfo._Score			= score;
						targetInfo._Distance		= CombatSceneController.Get().ActiveGrid.GetGridDistance(instigator.transform.position, target.transform.position);;
						targetInfo._AbsolutePriority = 0;

						_SelectedTargets.Add(targetInfo);
					}
				}

				return _SelectedTargets.Count > 0;
			}
			
			return false;
		}

		private static bool FindSoldiersPriorityTarget(Soldier instigator)
		{
			if (instigator == null)
			{
				Debug.LogError(TAG + "Provided insitagtor is NULL");
			}

			IDamageReceiver damageReceiver = _SoldiersPriorityTarget as IDamageReceiver;
			if (damageReceiver == null)
				return false;

			Grid grid			   = Grid.GetActiveGrid();
			// The receiver's position is taken from its action central's transform and snapped to
			// the closest cell.
			GridCell targetCell    = grid.GetClosestCell (damageReceiver.GetActionCentral().transform.position);
			int distance = Grid.GetActiveGrid().GetGridDistance(instigator.CurrentGridCell, targetCell);
			
			if (((IDamager)instigator).GetDamageOverDistance(distance) > 0)
			{
				TargetSorter.TargetInfo targetInfo;
				targetInfo._Target = _SoldiersPriorityTarget;
				// Score and absolute priority of 1000 make this entry sort last, so FindTarget
				// picks it.
				targetInfo._Score = 1000;
				targetInfo._Distance = distance;
				targetInfo._AbsolutePriority = 1000;

				_SelectedTargets.Add(targetInfo);
				return true;
			}

			return false;
		}

		private static bool FindSoldierTargetsForHeal(MonoBehaviour instigator, int range)
		{
			if (instigator == null)
			{
				Debug.LogError(TAG + "Provided insitagtor is not valid");
			}
				
			SoldierManager.Get().GetValidTargets(instigator, ref _ValidTargets);
			foreach (Soldier target in _ValidTargets)
			{
				int distance = CombatSceneController.Get().ActiveGrid.GetGridDistance(instigator.transform.position, target.transform.position);
				// Only soldiers within range and below MaxHealth qualify.
				if (distance <= range && target.Health < target.MaxHealth)
				{
					TargetSorter.TargetInfo targetInfo;
					targetInfo._Target = target;
					// Every heal entry scores 0, and FindHealTargets never sorts, so the entries
					// keep SoldierManager's order.
					targetInfo._Score = ScoreTarget(target, 0, 1.0f);
					targetInfo._Distance = distance;
					targetInfo._AbsolutePriority = 0;

					_SelectedTargets.Add(targetInfo);
				}
			}

			return _SelectedTargets.Count > 0;
		}

		private static bool FindDestructibleObjectives(Soldier instigator)
		{
			if (instigator == null || instigator.Team == Team.Enemy)
			{
				Debug.LogError(TAG + "Provided insitagtor is not valid");
			}

			IDamager damager = instigator;
			if (damager == null)
				return false;

			foreach (MonoBehaviour target in ObjectiveManager.Get().AllObjectives)
			{
				// Objectives already completed are skipped.
				Objective obj = target.GetComponent<Objective>();
				if (obj.Completed)
					continue;

				Grid grid			   = Grid.GetActiveGrid();
				// The check is by column alone: x is the closest cell's X index plus one, and the
				// range is capped at 3, so only X indices 0 to 2 qualify. Every uncompleted
				// objective then gets the same answer and a distance of 0.
				int x				   = grid.GetClosestCell(instigator.transform.position).CellIndexX + 1;
				int maxDistanceX	   = Mathf.Min(instigator.SoldierProperties.MaxRange, 3);

				if (x <= maxDistanceX)
				{
					TargetSorter.TargetInfo targetInfo;
					targetInfo._Target = target;
					targetInfo._Score = ScoreTarget(target, 50, 1.0f);
					targetInfo._Distance = 0;
					targetInfo._AbsolutePriority = 0;

					_SelectedTargets.Add(targetInfo);
				}
			}

			return _SelectedTargets.Count > 0;
		}

		private static bool FindTurretTargets(Soldier instigator)
		{
			if (instigator == null)
			{
				Debug.LogError(TAG + "Provided insitagtor is NULL");
			}

			Grid grid = CombatSceneController.Get().ActiveGrid;

			_TurretTargets.Clear();
			// MaxRange is passed as both ranges, so the test reduces to grid distance of at most
			// MaxRange.
			FindTurretsInRange(grid, instigator.transform.position, instigator.SoldierProperties.MaxRange, instigator.SoldierProperties.MaxRange, _TurretTargets);

			TargetSorter.TargetInfo targetInfo;
			for (int i = 0; i < _TurretTargets.Count; i++)
			{
				TurretBase t = _TurretTargets[i];

				float relHealth = t.GetRelativeHealth();

				targetInfo._Target = t;
				// Priority 10 scaled by damage: a turret at half health scores ceil(15) = 15.
				targetInfo._Score = ScoreTarget(t, 10, relHealth);
				targetInfo._Distance = grid.GetGridDistance(instigator.transform.position, t.transform.position);
				targetInfo._AbsolutePriority = 0;

				_SelectedTargets.Add(targetInfo);
			}

			return _SelectedTargets.Count > 0;
		}

		private static bool FindPowerSupplyTargets(Soldier instigator)
		{
			if (instigator == null)
			{
				Debug.LogError(TAG + "Provided insitagtor is NULL");
			}

			TargetSorter.TargetInfo targetInfo;

			Grid grid = Grid.GetActiveGrid();

			_PowerSupplyTargets.Clear();
			// As with turrets, both ranges are MaxRange, so a generator qualifies within MaxRange
			// grid distance.
			FindPowerSuppliesInRange(grid, instigator.transform.position, instigator.SoldierProperties.MaxRange, instigator.SoldierProperties.MaxRange, _PowerSupplyTargets);

			for (int i = 0; i < _PowerSupplyTargets.Count; i++)
			{
				PowerGeneratorBase t = _PowerSupplyTargets[i];

				float relHealth = t.GetRelativeHealth();

				targetInfo._Target = t;
				targetInfo._Score = ScoreTarget(t, 10, relHealth);
				targetInfo._Distance = grid.GetGridDistance(instigator.transform.position, t.transform.position);
				targetInfo._AbsolutePriority = 0;

				_SelectedTargets.Add(targetInfo);
			}

			return _SelectedTargets.Count > 0;
		}

		//=====================================
		// Utils
		//=====================================

		public static void FindSoldiersInRange(Grid grid, Vector3 worldPos, int rangeX, int rangeY, List<Soldier> soldiers)
		{
			// A soldier is in range when its current cell is within either range of the cell
			// closest to worldPos. Soldiers with no current cell are skipped.
			foreach(Soldier s in SoldierManager.Get().AllSoldiers)
			{
				GridCell guardCell = Grid.GetActiveGrid().GetClosestCell(worldPos);

				if(s.CurrentGridCell != null)
				{
					int gridDistance = grid.GetGridDistance(guardCell, s.CurrentGridCell);

					// Since either range suffices, the test amounts to distance at most the larger
					// of rangeX and rangeY: ranges 2 and 4 accept distance 3.
					if(gridDistance <= rangeX || gridDistance <= rangeY)
					{
						soldiers.Add(s);
					}
				}
			}
		}

		public static void FindTurretsInRange(Grid grid, Vector3 worldPos, int rangeX, int rangeY, List<TurretBase> turrets)
		{
			foreach(TurretBase t in TurretManager.Get().AllTurrets)
			{
				// Distance is measured between world positions here, while FindSoldiersInRange
				// measures between cells.
				int gridDistance = grid.GetGridDistance(worldPos, t.transform.position);

				if(gridDistance <= rangeX || gridDistance <= rangeY)
				{
					turrets.Add(t);
				}
			}
		}

		public static void FindPowerSuppliesInRange(Grid grid, Vector3 worldPos, int rangeX, int rangeY, List<PowerGeneratorBase> generators)
		{
			foreach (PowerGeneratorBase t in PowerGeneratorManager.Get().AllPowerGenerators)
			{
				// Same either-range test as the turret search, measured from worldPos to each
				// generator's position.
				int gridDistance = grid.GetGridDistance(worldPos, t.transform.position);

				if (gridDistance <= rangeX || gridDistance <= rangeY)
				{
					generators.Add(t);
				}
			}
		}


	}
}
