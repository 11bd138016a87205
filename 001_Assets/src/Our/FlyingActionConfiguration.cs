/*
 * Sets up a flying move for a target and runs it. The landing cell is searched on the active
 * combat grid, beyond the target and away from the instigator. A soldier target gets the action
 * queued on its brain; any other target runs it through its ActionCentral. Starting the movement
 * also hooks ground-hit particles.
 */
using UnityEngine;

namespace Our
{
	[System.Serializable]
	public class FlyingActionConfiguration
	{
		private const string TAG = "FlyingActionConfiguration: ";

		public GameObject _GroundHitParticlesPrefab;
		public ThrowConfiguration _FlyingConfiguration = new ThrowConfiguration();

		/// <summary>
		/// Cast to int when the search runs, so 2.9 checks at most 2 cells past the target.
		/// </summary>
		public float _MaxTravelRange;

		/// <summary>
		/// These flags are checked only for cells that are not valid landing spots.
		/// </summary>
		public bool _StoppedBySoldier;
		public bool _StoppedByCover;
		public bool _StoppedByTurret;
		public bool _StoppedByPowerGenerator;

		public FlyingAction PrepareAndExecuteFlyingAction(MonoBehaviour creator, ISpecialAbilityTarget target)
		{
			FlyingAction flyingAction = PrepareFlyingAction(creator, target);
			ExecuteFlyingAction(flyingAction);

			return flyingAction;
		}

		/// <summary>
		/// Non-soldier targets are activated at once, while a soldier's action waits in its brain
		/// queue.
		/// </summary>
		public FlyingAction PrepareFlyingAction(MonoBehaviour creator, ISpecialAbilityTarget target)
		{
			var flyingAction = FlyingAction.Create(creator, target, FindTargetGridCell, _FlyingConfiguration);

			var targetSoldier = target as Soldier;
			if (targetSoldier != null)
			{
				targetSoldier.Body.Brain.EnqueueAction(flyingAction);
			}
			else
			{
				target.ActionCentral.DoAction(flyingAction);
				flyingAction.Activate(this);
			}

			return flyingAction;
		}

		public void ExecuteFlyingAction(ISpecialAbilityTarget target)
		{
			FlyingAction flyingAction;
			var targetSoldier = target as Soldier;
			if (targetSoldier != null)
			{
				flyingAction = targetSoldier.Body.Brain.FlyingAction;
			}
			else
			{
				flyingAction = target.ActionCentral.GetActiveAction<FlyingAction>();
			}

			ExecuteFlyingAction(flyingAction);
		}

		/// <summary>
		/// Removing the handler before adding it keeps it subscribed only once when the action is
		/// executed more than once.
		/// </summary>
		public void ExecuteFlyingAction(FlyingAction flyingAction)
		{
			flyingAction._OnGroundHit -= SpawnGroundHitParticles;
			flyingAction._OnGroundHit += SpawnGroundHitParticles;

			flyingAction.StartMovement();
		}

		public void FinishFlyingAction(ISpecialAbilityTarget target)
		{
			FlyingAction flyingAction;
			var targetSoldier = target as Soldier;
			if (targetSoldier != null)
			{
				flyingAction = targetSoldier.Body.Brain.FlyingAction;
			}
			else
			{
				flyingAction = target.ActionCentral.GetActiveAction<FlyingAction>();
			}

			if (flyingAction != null)
				flyingAction.Finish(this);
		}

		public GridCell FindTargetGridCell(Vector3 instigatorPosition, Vector3 targetPosition)
		{
			var grid = CombatSceneController.Get().ActiveGrid;

			return FindTargetGridCell(grid.GetClosestCell(instigatorPosition), grid.GetClosestCell(targetPosition));
		}

		/// <summary>
		/// Each axis steps by its sign, so the search runs in one of eight directions. For example,
		/// instigator (2,2) and target (4,3) give a step of (1,1), and the cells checked are (5,4),
		/// (6,5) and so on. The farthest placeable cell is kept, the search stops at the grid edge
		/// or a blocking cell, and other cells are skipped. If both cells are the same, an error is
		/// logged and null returned.
		/// </summary>
		public GridCell FindTargetGridCell(GridCell instigatorCell, GridCell targetCell)
		{
			GridCell targetGridCell = null;

			int shiftX = MathUtils.Sign(targetCell.CellIndexX - instigatorCell.CellIndexX);
			int shiftY = MathUtils.Sign(targetCell.CellIndexY - instigatorCell.CellIndexY);

			if (shiftX == 0 && shiftY == 0)
			{
				Debug.LogError(TAG + "Instigator and target cell is the same!");
				return null;
			}

			var grid = CombatSceneController.Get().ActiveGrid;

			int maxRange = (int)_MaxTravelRange;
			for (int dist = 1; dist <= maxRange; ++dist)
			{
				int lastCellIndexX = targetCell.CellIndexX + shiftX * dist;
				int lastCellIndexY = targetCell.CellIndexY + shiftY * dist;
				if (!grid.IsValidCellIndex(lastCellIndexX, lastCellIndexY))
					break;

				var lastCell = grid.GetCell(lastCellIndexX, lastCellIndexY);
				if (!lastCell.DisabledByActors && GridCell.DefaultCheckPlacement(lastCell))
					targetGridCell = lastCell;
				else if (IsMovementStoppingCell(lastCell))
					break;
			}

			if (targetGridCell == targetCell)
				targetGridCell = null;

			return targetGridCell;
		}

		private bool IsMovementStoppingCell(GridCell cell)
		{
			return (_StoppedBySoldier && cell.HasSoldier())
				|| (_StoppedByCover && cell.HasCover())
				|| (_StoppedByTurret && cell.HasTurret())
				|| (_StoppedByPowerGenerator && cell.HasPowerSupply())
				;
		}

		/// <summary>
		/// Spawns nothing when no prefab is set; otherwise the effect goes on the target's game
		/// object.
		/// </summary>
		private void SpawnGroundHitParticles(FlyingAction action)
		{
			if (_GroundHitParticlesPrefab != null)
				EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(_GroundHitParticlesPrefab, action.Target.transform.gameObject);
		}
	}
}
