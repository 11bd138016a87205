/*
 * Animation behaviour for a jump that reports the jump's progress to the active SoldierMoveAction.
 * Each frame it copies the state's normalized time, capped at 1, as JumpProgress. On exit it sets
 * progress to 1 and clears Jump.
 */
using System;
using Our;
using UnityEngine;

public class AnimBehaviourJump : AnimBehaviourBase {

	// Methods

	// -- from base class

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		SoldierMoveAction moveAction = Controller.ActionCentral.GetActiveAction<SoldierMoveAction>();
		if (moveAction != null) {
			moveAction.JumpProgress = Mathf.Min(stateInfo.normalizedTime, 1f);
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		SoldierMoveAction moveAction = Controller.ActionCentral.GetActiveAction<SoldierMoveAction>();
		if (moveAction != null) {
			moveAction.JumpProgress = 1;
			moveAction.Jump = false;
		}
	}

	public override bool OnAction(Action action) {
		// Idle, move and flying actions return false and do not finish the jump here.
		if (action is SoldierIdleAction || action is SoldierMoveAction || action is FlyingAction) {
			return false;
		}
		return base.OnAction(action);
	}

	public override string OnTerminateAction(Action action) {
		return null;
	}
}
