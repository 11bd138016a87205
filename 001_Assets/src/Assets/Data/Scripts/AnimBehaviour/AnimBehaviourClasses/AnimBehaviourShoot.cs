using System;
using Our;
using UnityEngine;

public class AnimBehaviourShoot : AnimBehaviourBase {

	// Constants

	private const float _RotationSpeed = 2 * Mathf.PI;	// per seconds


	// Fields

	// -- Unity editor fields

	/// <summary>
	/// Name of the trigger that is used to leave this animation behaviour when shooting has stopped.
	/// </summary>
	[SerializeField]
	private string _LeaveTriggerName = "TriggerIdle";


	// Methods

	// -- Unity editor methods

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateEnter(animator, stateInfo, layerIndex);
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (IsFinished) {
			return;
		}

		// While a special ability action is active, this state neither turns nor fires.
		if (Controller.ActionCentral.GetActiveAction<SoldierSpecialAbilityAction>() != null) {
			return;
		}

		SoldierShootAction activeAction = Controller.ActionCentral.GetActiveAction<SoldierShootAction>();
		// CheckAction finishes when the action is null. The IsFinished check below keeps
		// ShootTransformTarget from being read then.
		CheckAction(activeAction);
		if (IsFinished) {
			// Don't continue any shooting animation, if this animation behaviour has finished.
			return;
		}

		Rotation currRotation = Rotation.FromDirYaw(animator.transform.forward);
		Rotation targetRotation = Rotation.FromDirYaw(activeAction.ShootTransformTarget.position - animator.transform.position);
		float rotDiff = Mathf.Abs(Rotation.NormaliseAngle(targetRotation.Yaw - currRotation.Yaw));
		// Seconds needed to face the target at 2 * PI rad/s. A quarter turn (PI/2) takes 0.25 s.
		// The fraction is 1 when the target can be reached this frame.
		float facingRots = rotDiff / _RotationSpeed;
		animator.transform.rotation = currRotation.LerpTo(targetRotation, (facingRots > Time.deltaTime) ? Time.deltaTime / facingRots : 1).ToQuaternion();

		// Fires once within 5 degrees of the target. The raised ShotsFired makes CheckAction leave
		// on a later update instead of firing again.
		if (rotDiff < Mathf.Deg2Rad * 5f) {
			// Shoot.
			activeAction.ShotsFired++;
			Finish("TriggerFire");
		}
	}

	public override void OnExit() {
		// Finish shoot action, only if no new animation behaviour is currently active. Otherwise, a the new animation behaviour will not perform.
		if (!(Controller.CurrentAnimBehaviour is AnimBehaviourFire)) {
			Controller.ActionCentral.FinishActiveAction<SoldierShootAction>(this);
		}
	}

	public override bool OnAction(Action action) {

		// Idle and move leave and return false. A repeated shoot action is accepted and returns
		// true.
		if (action is SoldierIdleAction) {
			Finish(_LeaveTriggerName);
			return false;
		} else if (action is SoldierMoveAction) {
			Finish("TriggerMove");
			return false;
		} else if (action is SoldierShootAction) {
		} else if (action is SoldierSpecialAbilityAction) {

			// Uses the ability's own trigger, or TriggerAbility when it gives none.
			string trigger = ((SoldierSpecialAbilityAction)action).GetSpecialAbilityTrigger();
			if (trigger != null)
				Finish(trigger);
			else
				Finish("TriggerAbility");

        } else if (action is FlyingAction) {
            Finish("TriggerFlyingIdle");
        } else if (action is SoldierStunAction) {
            Finish("TriggerStun");
        } else
		{
			return base.OnAction(action);
		}

		return true;
	}
		

	// -- others

	/// <summary>
	/// Interrupt shoot animation when current shoot action has ended or no shoot action is left.
	/// </summary>
	/// <param name="action">Current shoot action or null, if no shoot action is left. Action should be checked to determine if it has been finished by a special ability.</param>
	private void CheckAction(SoldierShootAction action) {
		if (action == null) {
			// No action left: interrupt.
			Finish(_LeaveTriggerName);
		} else if (action.ShotsFired > 0) {
			// Current action is finished: interrupt. (A special ability has shot before animation behaviour gets over.)
			Finish(_LeaveTriggerName);
		}
	}
}
