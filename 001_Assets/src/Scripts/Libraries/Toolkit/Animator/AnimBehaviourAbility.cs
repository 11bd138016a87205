/*
 * Animator state behaviour for a special ability. Entering the state triggers the active ability
 * action's effect, and for _RotationInterpolationTime seconds afterwards the animator turns toward
 * the ability target. Leaving the state finishes the ability action. Move actions fire the stop
 * trigger, while flying and stun actions switch to their own triggers.
 */
using UnityEngine;
using System;

using Our;

public class AnimBehaviourAbility : AnimBehaviourBase
{
    private float _TimeToRotate = 0.0f;

    [SerializeField]
    private float _RotationInterpolationTime = 0.2f;
    [SerializeField]
    private string _AbilityStopTrigger = "TriggerFireStop";

    /// <summary>
    /// Resets the rotation window on each entry.
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
            base.OnStateEnter(animator, stateInfo, layerIndex);
    _TimeToRotate = _RotationInterpolationTime;

        // Trigger the effect
        SoldierSpecialAbilityAction specAction = Controller.ActionCentral.GetActiveAction<SoldierSpecialAbilityAction>();
        if (specAction != null)
        {
            specAction.PerformSpecialAbility();
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        SoldierSpecialAbilityAction specAction = Controller.ActionCentral.GetActiveAction<SoldierSpecialAbilityAction>();
        // Each frame turns by deltaTime divided by the time remaining, and the last frame snaps to
        // the target. With 0.2 s at 60 fps, the first frame lerps 1/12 of the way.
        if (specAction != null && _TimeToRotate > 0.0f)
        {
            var targetRot0 = Rotation.FromDirYaw(animator.transform.forward);
            var targetRot1 = Rotation.FromDirYaw(specAction.AbilityTransformTarget.position - animator.transform.position);
            if (Time.deltaTime < _TimeToRotate)
            {
                animator.transform.rotation = targetRot0.LerpTo(targetRot1, Time.deltaTime / _TimeToRotate).ToQuaternion();
                _TimeToRotate -= Time.deltaTime;
            }
            else
            {
                animator.transform.rotation = targetRot1.ToQuaternion();
                _TimeToRotate = 0.0f;
            }
        }
    }

    public override void OnExit()
    {
        Controller.ActionCentral.FinishActiveAction<SoldierSpecialAbilityAction>(this);
    }



    /// <summary>
    /// Returns true only for flying and stun actions. A new ability action is finished at once, and
    /// move actions set the stop trigger; both then fall through to the base, which returns false.
    /// </summary>
    public override bool OnAction(Action action)
    {
        if (action is SoldierSpecialAbilityAction)
        {
            action.Finish(this);
        }
        else if (action is SoldierMoveAction)
        {
            if (!string.IsNullOrEmpty(_AbilityStopTrigger))
            {
                this.Finish(_AbilityStopTrigger);
            }
        }
        else if (action is FlyingAction)
        {
            SoldierSpecialAbilityAction specAction = Controller.ActionCentral.GetActiveAction<SoldierSpecialAbilityAction>();
            if (specAction != null)
            {
                specAction.Finish(this);
            }
            Finish("TriggerFlyingIdle");
            return true;
        }
        else if (action is SoldierStunAction)
        {
            Finish("TriggerStun");
            return true;
        }
        return base.OnAction(action);
    }

    /// <summary>
    /// Returns null instead of the base class's win, lose or death trigger.
    /// </summary>
    public override string OnTerminateAction(Action action)
    {
        return null;
    }
}
