/*
 * On entering, finishes all special-ability actions, active and inactive, and resets the target.
 * During the update and on exit, once the flying action is gone or finished and neither an idle
 * nor a move action is still running, it enqueues a move to the flight's destination cell, or an
 * idle action when there is none.
 */
using UnityEngine;

namespace Our {
	public class IdleFlyingState : BaseState {
		const string TAG = "IdleFlyingState: ";
		
		public IdleFlyingState(SoldierBody owner) : base(owner) {
			OnEnter = Enter;
			OnUpdate = UpdateState;
			OnExit = Exit;
		}
		
		void Enter() {
			ActionCentral actionCentral = Brain._SoldierBody.ActionCentral;
			actionCentral.FinishActiveActions<SoldierSpecialAbilityAction>(this);
			actionCentral.FinishInactiveActions<SoldierSpecialAbilityAction>(this);
			Brain.ResetTarget();
		}

		void UpdateState() {
			GridCell destinationCell = Brain.FlyingAction == null ? null : Brain.FlyingAction.MoveDestinationCell;
			CheckForIdleAction(destinationCell);
		}
		
		void Exit() {
			// The destination is read before FlyingAction is cleared; reading it afterwards would
			// give null and enqueue idle instead of a move.
			GridCell destinationCell = Brain.FlyingAction == null ? null : Brain.FlyingAction.MoveDestinationCell;
			Brain.FlyingAction = null;
			CheckForIdleAction(destinationCell);
		}

		void CheckForIdleAction(GridCell destinationCell) {
			if(Brain.FlyingAction == null || Brain.FlyingAction.Finished) {
				if(Brain.IdleAction == null || Brain.IdleAction.Finished) {
					if(Brain.MoveAction == null || Brain.MoveAction.Finished) {
						if(destinationCell != null) {
							Brain.EnqueueAction(SoldierMoveAction.Create(Brain._Soldier, destinationCell, null));
						} else {
							Brain.EnqueueAction(SoldierIdleAction.Create(Brain._Soldier));
						}
					}
				}
			}
		}
	}
}
