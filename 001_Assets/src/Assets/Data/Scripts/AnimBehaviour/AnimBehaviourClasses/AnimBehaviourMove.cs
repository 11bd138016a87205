/*
 * Animation behaviour for moving that drives the movement animation from the active
 * SoldierMoveAction. Each frame it writes a blend weight, speed and mud parameters to the
 * animator, and it hands over to the jump state when the action asks for one. Idle, shoot and
 * special ability actions leave for idle or cover. On exit the move action is finished unless the
 * next behaviour is the jump, which keeps using it.
 */
using System;
using Our;
using UnityEngine;


public class AnimBehaviourMove : AnimBehaviourBase {

	// Methods

	// -- from base class

	public override bool IgnoreActionsWhenFinished {
		get {
			return false;
		}
	}

	public override void OnExit() {
		if (!(Controller.CurrentAnimBehaviour is AnimBehaviourJump)) {
			Controller.ActionCentral.FinishActiveAction<SoldierMoveAction>(this);
		}
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (IsFinished) {
			return;
		}

		SoldierMoveAction moveAction = Controller.ActionCentral.GetActiveAction<SoldierMoveAction>();
		if (moveAction != null) {
			// Calculate blend weight of idle to move animation.
			if (animator.IsInTransition(layerIndex)) {
				AnimatorClipInfo[] animClipInfos = animator.GetCurrentAnimatorClipInfo(layerIndex);
				// During a transition the weight of the last clip info is taken as the move blend
				// weight; outside a transition the weight is 1.
				moveAction.BlendWeight = animClipInfos[animClipInfos.Length - 1].weight;
			} else {
				moveAction.BlendWeight = 1;
			}
			
			animator.SetFloat("FloatMoveBlend", moveAction.SpeedScale);
			animator.SetFloat("FloatMudBlend", moveAction.MudWalk);

			// Change to jump animation when wanted and allowed.
			if (moveAction.Jump && moveAction.TriggerJump) {
				// TriggerJump is cleared before finishing, so each jump request starts the jump
				// state only once.
				moveAction.TriggerJump = false;
				Finish("TriggerJump");
				return;
			}
		}
	}

	public override bool OnAction(Action action)
	{
        if (action is DamageAction && action.Creator is TrapMine)
        {
            if (AnimatorControllerParamExists("DamageAnim"))
            {
                Controller.Owner.Animator.SetInteger("DamageAnim", 1);
            }
            return false;
        }
		if (IsFinished) {
			return false;
		}
		if (action is SoldierIdleAction) {
			if (Controller.Owner.Outer.GetCurrentCover() != null) {
				Finish("TriggerCover");
			} else {
				Finish("TriggerIdle");
			}
		} else if (action is SoldierShootAction) {
			// Fake shooting animation for moving target positions and follow target positions.
			Finish("TriggerIdle");
			// TriggerShoot is set next to TriggerIdle, so both triggers are pending in the
			// animator when the state changes.
			SetTrigger("TriggerShoot");
		} else if (action is SoldierSpecialAbilityAction) {
			// Fake shooting animation for moving target positions and follow target positions.
			Finish("TriggerIdle");
			SetTrigger("TriggerShoot");
			return false;
		} else if (action is SoldierMoveAction) {
			// A further move action is accepted while already moving, without changing state.
			return true;
        } else if (action is FlyingAction) {
            Finish("TriggerFlyingIdle");
            return true;
        } else {
			return base.OnAction(action);
		}
		return true;
    }

    public override string OnTerminateAction(Action action)
    {
        if (action is SoldierDeathAction)
        {
            return "TriggerDeathNormal";
        }
        else
        {
            return base.OnTerminateAction(action);
        }
    }

}
