/*
 * Routes actions broadcast by the owner's ActionCentral to the current animation behaviour, and
 * after OnStart also listens to the ActionCentral on the ObjectiveManager. Local actions pass
 * through filters: ignored types are dropped, and once terminated every local action is finished
 * at once. Otherwise the behaviour decides whether to activate the action. Death and mission-end
 * actions, from either source, ask the behaviour for an animator trigger. When a trigger comes
 * back, all active actions on the owner are finished and the controller stays terminated from then
 * on.
 */
using UnityEngine;
using Quanolix.Utility;

[RequireComponent(typeof(Animator))]
public class AnimationActionController
{
    public Our.SoldierBody Owner { get; protected set; }
    public ActionCentral ActionCentral { get; protected set; }
    public bool Terminated { get; protected set; }
    public AnimBehaviourBase CurrentAnimBehaviour { get; set; }

    public AnimationActionController(Our.SoldierBody owner)
    {
        Owner = owner;
        this.ActionCentral = Owner.GetComponent<ActionCentral>();

        // The owner must already carry an ActionCentral, because the GetComponent result is used
        // without a null check.
        this.ActionCentral.AddListener(OnAction);
    }

    public void OnStart()
    {
        // Global actions only arrive after OnStart is called, and only if an ObjectiveManager with
        // an ActionCentral exists at that moment.
        ActionCentral globalActionCentral = Our.ObjectiveManager.Get() != null ? Our.ObjectiveManager.Get().GetComponent<ActionCentral>() : null;
        if(globalActionCentral != null)
        {
            globalActionCentral.AddListener(OnGlobalAction);
        }
    }

    public void OnAction(ActionCentral actionCentral, Action action)
    {
        if(IsIgnoredAnimAction(action)) 
        {
            return;
        }

        if(Terminated) 
        {
            // After termination a local action is finished by this controller rather than left
            // pending, so nothing waits on an animation that will not play.
            action.Finish(this);
            return;
        }

        if(CurrentAnimBehaviour == null) 
        {
            return;
        }

        if(CurrentAnimBehaviour.IsFinished && CurrentAnimBehaviour.IgnoreActionsWhenFinished) 
        {
            return;
        }

        if(IsTerminatingAnimAction(action) == true) 
        {
            OnTerminatingAction(action);
        }
        else 
        {
            bool activate = CurrentAnimBehaviour.OnAction(action);
            // The action is activated only if the behaviour accepted it and did not already finish
            // it inside its own OnAction.
            if(activate == true && action.Finished == false) 
            {
                action.Activate(this);
            }
        }
    }

    public void OnGlobalAction(ActionCentral actionCentral, Action action)
    {
        // Unlike the local path, global actions are not finished here after termination; they are
        // just left alone.
        if(Terminated) 
        {
            return;
        }

        if(IsTerminatingAnimAction(action) == true) 
        {
            OnTerminatingAction(action);
        }
    }

    protected virtual bool IsIgnoredAnimAction(Action action)
    {
        return action is Our.EffectOverTimeBase || 
               action is Our.SoldierOverrideMovementSpeedAction;
    }

    protected virtual bool IsTerminatingAnimAction(Action action)
    {
        return action is Our.SoldierDeathAction ||
               action is Our.MissionEndAction;
    }

    protected void OnTerminatingAction(Action action)
    {
        if(CurrentAnimBehaviour != null) 
        {
            string triggerName = CurrentAnimBehaviour.OnTerminateAction(action);

            // A null trigger means the behaviour declines, so Terminated stays false and a later
            // terminating action can still try.
            if(triggerName != null) 
            {
                Owner.Animator.SetTrigger(triggerName);
                action.Finish(this);
                // The predicate accepts every action, so all active actions on the owner's
                // ActionCentral are finished.
                ActionCentral.FinishActiveActions(this, (Action a) => {return true;});
                Terminated = true;
            }
        }
    }
}
