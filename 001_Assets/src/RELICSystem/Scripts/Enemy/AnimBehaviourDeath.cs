/*
 * Death animation state: on entry it clears the DamageAnim parameter when the animator has one,
 * and once the clip nearly ends it passes the configured wait time to the owning soldier's
 * death-finished handler.
 */
using UnityEngine;

using Our;

public class AnimBehaviourDeath : AnimBehaviourBase
{
    [SerializeField]
    private float _AfterAnimWaitTime = 5.0f;

    private bool _CheckAnimEnd = false;

    public override void OnEnter()
    {
        if(AnimatorControllerParamExists("DamageAnim"))
        Controller.Owner.Animator.SetInteger("DamageAnim", -1);

        _CheckAnimEnd = true;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (_CheckAnimEnd)
        {
            if (stateInfo.normalizedTime > 0.99f)
            {
                Controller.Owner.OnSoldierDeathAnimFinished(_AfterAnimWaitTime);
                // Cleared so the callback fires only once per entry, even if normalizedTime keeps
                // rising.
                _CheckAnimEnd = false;
            }
        }
    }
}
