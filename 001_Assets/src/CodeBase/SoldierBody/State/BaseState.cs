/*
 * Base for soldier states: it clears the three StateMachine callbacks so each subclass sets only
 * those it uses, and reaches brain and soldier through the owner body.
 */
using UnityEngine;

namespace Our {
	public abstract class BaseState : StateMachine {
		SoldierBody _Owner;

		public BaseState(SoldierBody owner) {
			_Owner = owner;

			// Init all actions to null.
			OnEnter = null;
			OnUpdate = null;
			OnExit = null;
		}


		/// <summary>
		/// Returns to idle by enqueuing an idle action on the brain, not by switching state here.
		/// </summary>
		protected void ToIdle() {
			SoldierIdleAction idleMoveAction = SoldierIdleAction.Create(Soldier);
			Brain.EnqueueAction(idleMoveAction);
		}

		protected SoldierBody Owner {
			get { return _Owner; }
		}

		protected SoldierBrain Brain {
			get { return Owner.Brain; }
		}

		protected Soldier Soldier {
			get { return Owner.Outer; }
		}
	}
}
