/*
 * Medic idle state that waits a random time from AIData, then asks the brain for a heal action and
 * enqueues it, repeating at random retargeting intervals. Move impulses are checked before
 * special-ability impulses, and handling either skips the countdown for that update.
 */
using UnityEngine;

namespace Our {
	public class MedicIdleState : BaseState {
		const string TAG = "MedicIdleState: ";
		
		MedicBrain _SoldierBrain;
		
		float _RemainingIdleTime;


		public MedicIdleState(MedicBrain soldierBrain) : base(soldierBrain._SoldierBody) {
			_SoldierBrain = soldierBrain;
			OnEnter = Enter;
			OnUpdate = DoUpdate;
			OnExit = Exit;
		}

		void Enter() {
			_RemainingIdleTime = GetInitialIdleTime();
		}

		void DoUpdate() {
			if(Brain.Impulses.Handle<MoveImpulse>()) {
				return;
			}

			if(Brain.Impulses.Handle<SpecialAbilityImpulse>()) {
				return;
			}
			
			// The countdown pauses while healing or doing a special ability.
			if(!_SoldierBrain.IsHealing() && !Owner.IsDoingSpecialAbility()) {
				_RemainingIdleTime -= Time.deltaTime;
				// With an initial time of 1.5 s at 60 frames per second, this fires after about 90
				// frames; the timer is then reset with the retargeting range, not the initial one.
				if(_RemainingIdleTime <= .0f) {
					ReadyToHeal();
					_RemainingIdleTime = GetRetargetingInterval();
				}
			}
		}

		void ReadyToHeal() {
			SoldierHealAction action = _SoldierBrain.ReadyToHeal();
			Brain.EnqueueAction(action);
		}

		void Exit() {
			Brain.IdleAction = null;
		}
		
		float GetInitialIdleTime() {
			return Random.Range(Soldier.AIData._MinTimeInIdleAfterEnteringIdle, Soldier.AIData._MaxTimeInIdleAfterEnteringIdle);
		}
		
		public float GetRetargetingInterval() {
			return Random.Range(Soldier.AIData._MinRetargetingInterval, Soldier.AIData._MaxRetargetingInterval);
		}
	}
}
