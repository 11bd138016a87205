/*
 * Shooting counterpart of the heal state: a special-ability impulse takes over the update;
 * otherwise stun, no valid target or a suppressed or stunned effect finishes the shoot action.
 */
using UnityEngine;

namespace Our {
	public class ShootState : BaseState {
		ShootingSoldierBrain _SoldierBrain;

		public ShootState(ShootingSoldierBrain soldierBrain) : base(soldierBrain._SoldierBody) {
			_SoldierBrain = soldierBrain;
			OnEnter = null;
			OnUpdate = DoUpdate;
			OnExit = Exit;
		}

		void DoUpdate() {
			if(Brain.Impulses.Handle<SpecialAbilityImpulse>()) {
				return;
			}

			if(Brain.IsStunned || !_SoldierBrain.HasValidTarget() ||
			   Owner.ActionCentral.GetActiveAction((Action a) => a is EffectOverTimeSuppressed || a is EffectOverTimeStunned) != null) {
				_SoldierBrain.ShootAction.Finish(this);
			}
		}

		/// <summary>
		/// Dropping the reference lets the brain tell that no shoot action is running.
		/// </summary>
		void Exit() {
			_SoldierBrain.ShootAction = null;
		}
	}
}
