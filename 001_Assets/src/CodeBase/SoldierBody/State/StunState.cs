/*
 * On entering while stunned, enqueues the brain's stun action. Each update returns to idle once
 * the stun ends. On exit, it finishes any active stun action and clears the reference.
 */
using UnityEngine;
using Quanolix.Utility;

namespace Our {
	public class StunState : BaseState {
		SoldierBrain _Brain;

		public StunState(SoldierBrain soldierBrain) : base(soldierBrain._SoldierBody) {
			_Brain = soldierBrain;
			OnEnter = Enter;
			OnUpdate = DoUpdate;
			OnExit = Exit;
		}

		void Enter() {
			if(_Brain.IsStunned) {
				_Brain.EnqueueAction(_Brain.StunAction);
			}
		}

		void DoUpdate() {
			if(_Brain.IsStunned) {
				return;
			}

			// No longer stunned, return to IDLE.
			ToIdle();
		}

		void Exit() {
			Owner.ActionCentral.FinishActiveAction<SoldierStunAction>(this);
			_Brain.StunAction = null;
		}
	}
}
