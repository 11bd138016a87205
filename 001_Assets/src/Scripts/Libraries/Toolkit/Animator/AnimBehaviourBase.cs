/*
 * Base for animator state behaviours driven by a soldier's AnimationActionController. On state
 * entry it binds to the controller through the animator's SoldierBody. It then switches the
 * controller's current behaviour to itself and clears its finished state. Subclasses handle
 * actions through OnAction and OnTerminateAction and end themselves with Finish, which sets an
 * animator trigger and records it.
 */
using UnityEngine;
using System;

using Our;

public class AnimBehaviourBase : StateMachineBehaviour
{
    protected AnimationActionController Controller
    {
        get;
        private set;
    }

    protected AnimBehaviourBase CurrentAnimBehaviour
    {
        get
        {
            return (Controller == null) ? null : Controller.CurrentAnimBehaviour;
        }
    }

    protected bool IsCurrent
    {
        get
        {
            return (Controller != null) && (Controller.CurrentAnimBehaviour == this);
        }
    }

    private bool _Finished = false;
    public bool IsFinished { get { return _Finished; } }

    private string _FinishingTrigger = null;
    protected string FinishingTrigger { get { return _FinishingTrigger; } }

    public virtual bool IgnoreActionsWhenFinished { get { return true; } }

    /// <summary>
    /// The controller is looked up only on the first entry. OnEnter runs before this behaviour
    /// becomes current, and the previous behaviour's OnExit runs after. Root motion is turned off
    /// on every entry.
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Controller == null)
        {
            var body = animator.GetComponent<SoldierBody>();
            if (body != null)
                Controller = body.AnimationActionController;
        }

        // Re-entering while already current skips this block, so OnEnter and the flag reset run
        // only when the behaviour changes.
        if (Controller.CurrentAnimBehaviour != this)
        {
            OnEnter();
            var prev = Controller.CurrentAnimBehaviour;
            Controller.CurrentAnimBehaviour = this;
            if (prev != null)
                prev.OnExit();

            _Finished = false;
            _FinishingTrigger = null;
        }

        animator.applyRootMotion = false;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public virtual bool OnAction(Action action)
    {
        return false;
    }

    public virtual void OnEnter() { }

    public virtual void OnExit() { }

    /// <summary>
    /// Default end trigger. A mission end gives win or lose, playing the victory sound on a win.
    /// Any other action gives a death trigger chosen by whether the owner is in cover.
    /// </summary>
    public virtual string OnTerminateAction(Action action)
    {
        if (action is MissionEndAction)
        {
            if (((MissionEndAction)action).Result.EndState == EndGameResult.EndGameState.PlayerWon)
                Controller.Owner.AudioHandler.PlayVictory();

            return (((MissionEndAction)action).Result.EndState == EndGameResult.EndGameState.PlayerWon) ? "TriggerWin" : "TriggerLose";
        }

        return (Controller.Owner.Outer.GetCurrentCover() == null) ? "TriggerDeathNormal" : "TriggerDeathCover";
    }

    protected void SetTrigger(string trigger)
    {
        Controller.Owner.Animator.SetTrigger(trigger);
    }

    /// <summary>
    /// Records the trigger for FinishingTrigger; the record lasts until the behaviour is next
    /// switched in.
    /// </summary>
    protected virtual void Finish(string trigger)
    {
        Controller.Owner.Animator.SetTrigger(trigger);
        _Finished = true;
        _FinishingTrigger = trigger;
    }

    /// <summary>
    /// Matches by name hash against the owner animator's parameter list, so callers can skip
    /// parameters the controller lacks.
    /// </summary>
    protected bool AnimatorControllerParamExists(string name)
    {
        int hash = Animator.StringToHash(name);
        return (Array.Find(Controller.Owner.Animator.parameters, item => item.nameHash == hash) != null);
    }
}
