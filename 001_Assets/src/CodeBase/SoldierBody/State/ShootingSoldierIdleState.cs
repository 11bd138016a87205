/*
 * Idle state for shooting soldiers that counts down a random idle time, then enqueues the brain's
 * shoot action and restarts the count with a retargeting interval. A stun finishes the idle action
 * before any impulse is handled. Move impulses come before special-ability impulses, and handling
 * either skips the countdown.
 */
using UnityEngine;

namespace Our {
	public class ShootingSoldierIdleState : BaseState {
		const string TAG = "ShootingSoldierIdleState: ";
		
		ShootingSoldierBrain _SoldierBrain;
		
		/// <summary>
		/// One countdown serves both delays: Enter seeds it with the initial idle time, and each
		/// shot re-seeds it with a retargeting interval.
		/// </summary>
		float _RetargetingInterval;

		public ShootingSoldierIdleState(ShootingSoldierBrain soldierBrain) : base(soldierBrain._SoldierBody) {
			_SoldierBrain = soldierBrain;
			OnEnter = Enter;
			OnUpdate = DoUpdate;
			OnExit = Exit;
		}

		void Enter() {
			_RetargetingInterval = GetInitialIdleTime();
		}
		
		void DoUpdate() {
			// This runs before the impulses, so a stunned soldier still has a move impulse handled
			// in the same update.
			if(Brain.IsStunned) {
				Brain.IdleAction.Finish(this);
			}

			if(Brain.Impulses.Handle<MoveImpulse>()) {
				return;
			}

			if(Brain.Impulses.Handle<SpecialAbilityImpulse>()) {
				return;
			}

			// The countdown pauses while shooting or doing a special ability.
			if(!_SoldierBrain.IsShooting() && !Owner.IsDoingSpecialAbility()) {
				_RetargetingInterval -= Time.deltaTime;
				if(_RetargetingInterval <= .0f) {
					ReadyToShoot();
					_RetargetingInterval = GetRetargetingInterval();
				}
			}
		}

		protected void ReadyToShoot() {
			SoldierShootAction soldierShootAction = _SoldierBrain.ReadyToShoot();
			Brain.EnqueueAction(soldierShootAction);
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
