/*
 * Brain for a medic whose combat state machine moves between an empty state, a healing state and a
 * special ability state. A SoldierHealAction queued through EnqueueAction is stored in HealAction,
 * and the transitions read its status: empty moves to healing while the action is not inactive,
 * and healing moves back to empty once it is finished. ReadyToHeal builds such an action from heal
 * targets in range, and ResetTarget finishes the current one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Quanolix.Utility;

namespace Our
{
  public class MedicBrain : SoldierBrain
  {
    private const string TAG = "MedicBrain: ";

    public MedicBrain()
    {
    }

    public SoldierHealAction HealAction
    {
      get;
      set;
    }

    public HealingState HealingState
    {
      get;
      private set;
    }

    protected override BaseState CreateIdleState()
    {
      return new MedicIdleState(this);
    }

    protected override StateMachine CreateCombatStateMachine()
    {
      this.HealingState = new HealingState(this);
      this.SpecialAbilityState = new SpecialAbilityState(this._SoldierBody);
      // The special ability can start from empty or from healing. Healing can only start from
      // empty, so the ability state has to return to empty first.
      return new StateMachine().Default(EmptyState.Instance).AddTransition((new Transition()).From(EmptyState.Instance).To(this.HealingState).Where(new Func<bool>(this.ToHealing))).AddTransition((new Transition()).From(EmptyState.Instance).To(this.SpecialAbilityState).Where(new Func<bool>(this.ToSpecialAbility))).AddTransition((new Transition()).From(this.HealingState).To(this.SpecialAbilityState).Where(new Func<bool>(this.ToSpecialAbility))).AddTransition((new Transition()).From(this.SpecialAbilityState).To(EmptyState.Instance).Where(new Func<bool>(this.FromSpecialAbility))).AddTransition((new Transition()).From(this.HealingState).To(EmptyState.Instance).Where(new Func<bool>(this.FromHealing)));
    }

    public override bool EnqueueAction(Action action)
    {
      // Null and already active actions are passed to the base class unchanged.
      if (action == null || action.Active)
      {
        return base.EnqueueAction(action);
      }
      if (action as SoldierHealAction != null)
      {
        // A medic that is suppressed or stunned refuses new heal actions.
        if (this._SoldierBody.ActionCentral.GetActiveAction((Action a) =>
        {
          if (a is EffectOverTimeSuppressed)
          {
            return true;
          }
          return a is EffectOverTimeStunned;
        }) != null)
        {
          return false;
        }
        // Only one heal action is held at a time; another one is rejected with an error while
        // HealAction is set.
        if (this.HealAction != null)
        {
          Debug.LogError("MedicBrain: Heal action is already set!");
          return false;
        }
        this.HealAction = action as SoldierHealAction;
      }
      else
      {
        return base.EnqueueAction(action);
      }
      // Heal actions bypass the base enqueue and go straight into _ActionsToExecute.
      this._ActionsToExecute.Add(action);
      return true;
    }

    private bool ToHealing()
    {
      if (this.HealAction == null)
      {
        return false;
      }
      // Any status other than Inactive triggers the move from empty into healing.
      return !this.HealAction.Inactive;
    }

    private bool FromHealing()
    {
      if (this.HealAction == null)
      {
        return false;
      }
      return this.HealAction.Finished;
    }

    public bool IsHealing()
    {
      return this.HealingState.IsActive;
    }

    public virtual SoldierHealAction ReadyToHeal()
    {
      // Targets are searched within the soldier's current MaxRange; with none found, null is
      // returned instead of an action.
      List<TargetSelector.TargetInfo> targetInfos = TargetSelector.FindHealTargets(this._Soldier, this._Soldier.SoldierDataHandler.CurrentSoldierProperties.MaxRange);
      if (targetInfos.IsEmptyOrNull<TargetSelector.TargetInfo>())
      {
        return null;
      }
      return SoldierHealAction.Create(this._Soldier, targetInfos);
    }

    public override bool HasValidTarget()
    {
      // While healing, the valid-target check uses the heal action's own targets. HealAction is
      // set here, because entering HealingState requires ToHealing to pass.
      if (this.HealingState.IsActive)
      {
        return !this.HealAction.Targets.IsEmptyOrNull();
      }
      return base.HasValidTarget();
    }

    public override void ResetTarget()
    {
      base.ResetTarget();
      if (this.HealAction != null)
      {
        // Resetting the target also ends any heal action in progress.
        this.HealAction.Finish(true);
      }
    }
  }
}
