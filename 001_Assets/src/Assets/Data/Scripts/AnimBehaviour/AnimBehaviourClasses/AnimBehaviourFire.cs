using System;
using Our;
using UnityEngine;

public class AnimBehaviourFire : AnimBehaviourBase {

	// Fields

	// -- Unity editor fields

	/// <summary>
	/// Name of the trigger that is used to leave this animation behaviour when firing has stopped.
	/// </summary>
	[SerializeField]
	private string _FireStopTrigger = "TriggerFireStop";
	/// <summary>
	/// True, if this animation behaviour can be interrupted by a special ability. This means the animation behaviour leaves (using the FireStopTrigger for stopping).
	/// </summary>
	[SerializeField]
	private bool _CanBeInterruptedBySpecialAbility = true;


	// Methods

	// -- Unity editor methods

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (IsFinished) {
			return;
		}
	}

	// -- from base class

	public override void OnExit() {
		// Finish shoot action, only if no new animation behaviour is currently active. Otherwise, a the new animation behaviour will not perform.
		if (!(Controller.CurrentAnimBehaviour is AnimBehaviourShoot)) {
			Controller.ActionCentral.FinishActiveAction<SoldierShootAction>(this);
		}
	}

	/// <summary>
	/// Move and special ability actions leave through the stop trigger but still reach the base
	/// handler at the end. Flying and stun return true without it.
	/// </summary>
	public override bool OnAction(Action action) {

		if (action is SoldierSpecialAbilityAction) {
			SoldierShootAction shootAction = Controller.ActionCentral.GetActiveAction<SoldierShootAction>();
			// With an empty stop trigger there is nothing to leave by, so firing keeps running and
			// the action only goes to the base handler.
			if (shootAction != null && _CanBeInterruptedBySpecialAbility && !_FireStopTrigger.IsEmptyOrNull()) {
				Finish(_FireStopTrigger);
			}
		} else if (action is SoldierMoveAction) {
			if (!_FireStopTrigger.IsEmptyOrNull()) {
				Finish(_FireStopTrigger);
			}
        } else if (action is FlyingAction) {
            Finish("TriggerFlyingIdle");
            return true;
        } else if (action is SoldierStunAction) {
            Finish("TriggerStun");
            return true;
        } else {
			return base.OnAction(action);
		}
		return base.OnAction(action);
    }
}
