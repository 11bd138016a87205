/*
 * Medic heal state: a pending special-ability impulse takes over the update; otherwise the heal
 * action is finished when stunned, targetless, or under a suppressed or stunned effect, and Exit
 * drops the brain's heal action.
 */
using UnityEngine;

namespace Our {
	public class HealingState : BaseState {
		const string TAG = "HealingState: ";
		MedicBrain _SoldierBrain;

		public HealingState(MedicBrain soldierBrain) : base(soldierBrain._SoldierBody) {
			_SoldierBrain = soldierBrain;
			OnEnter = Enter;
			OnUpdate = DoUpdate;
			OnExit = Exit;
		}

		void Enter() {
		}

		void DoUpdate() {
			if(Brain.Impulses.Handle<SpecialAbilityImpulse>()) {
				return;
			}
			
			if(Brain.IsStunned || !_SoldierBrain.HasValidTarget() ||
			   Owner.ActionCentral.GetActiveAction((Action a) => a is EffectOverTimeSuppressed || a is EffectOverTimeStunned) != null) {
				_SoldierBrain.HealAction.Finish(this);
			}
		}

		void Exit() {
			_SoldierBrain.HealAction = null;
		}
	}
}
