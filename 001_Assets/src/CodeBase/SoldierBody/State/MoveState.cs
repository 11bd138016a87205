/*
 * While moving, a new move impulse is handled first; a finished move reports arrival and enqueues
 * idle, and a stun stops the soldier at the nearest cell.
 */
using UnityEngine;

namespace Our {
	public class MoveState : BaseState {
		public MoveState(SoldierBody owner) : base(owner) {
			OnUpdate = DoUpdate;
			OnExit = Exit;
		}

		void DoUpdate() {
			if(Brain.Impulses.Handle<MoveImpulse>()) {
				return;
			}
			
			// The finished and stunned checks both run in the same update, so a stunned soldier
			// whose move finished also tries to stop at its cell.
			if(Brain.MoveAction.Finished) {
				Soldier.ReachedDestination();
				ToIdle();
			}

			if(Brain.IsStunned) {
				StopAtCurrentCell();
			}
		}

		/// <summary>
		/// Replaces the move only when the closest cell differs from the destination and passes the
		/// placement check, and returns whether it did.
		/// </summary>
		bool StopAtCurrentCell() {
			Grid grid = CombatSceneController.Get().ActiveGrid;
			GridCell cell = grid.GetClosestCell(Soldier.transform.position);
			if(Brain.MoveAction.DestinationCell != cell && GridUtils.CheckSoldierPlacement(Soldier, cell.GetWorldPos(), false)) {
				Brain.MoveAction.Finish(this);
				SoldierMoveAction soldierMoveAction = SoldierMoveAction.Create(Soldier, cell, delegate(SoldierMoveAction a) {
					// Nothing to do here.
				});
				Brain.EnqueueAction(soldierMoveAction);
				return true;
			}
			return false;
		}

		void Exit() {
			Brain.MoveAction = null;
		}
	}
}
