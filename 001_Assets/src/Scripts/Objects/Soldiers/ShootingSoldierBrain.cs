/*
 * Adds shooting to the soldier brain. Its combat state machine switches on the ShootAction and
 * SpecialAbilityAction the brain records, and an EnqueueAction override checks shoot actions
 * before queuing them. Shoot actions come from ReadyToShoot, which builds one only when
 * TargetSelector finds a target; they take effect once passed to EnqueueAction. A taunt resets the
 * target, which finishes the current shoot action.
 */
using System;
using UnityEngine;
using Our;

namespace Our
{
    public class ShootingSoldierBrain : SoldierBrain
    {
        private const string TAG = "ShootingSoldierBrain: ";

        public SoldierShootAction ShootAction { get; set; }
        public ShootState ShootState { get; private set; }

        protected override BaseState CreateIdleState()
        {
            return new ShootingSoldierIdleState(this);
        }

        /// <summary>
        /// Called from the base Awake. It also assigns SpecialAbilityState, which the base
        /// HasValidTarget reads. A special ability can interrupt shooting, and when it ends the
        /// machine returns to the empty state, not to shooting.
        /// </summary>
        protected override StateMachine CreateCombatStateMachine()
        {
            ShootState = new ShootState(this);
            SpecialAbilityState = new SpecialAbilityState(_SoldierBody);

            return (new StateMachine()
            .Default(EmptyState.Instance)
            .AddTransition(new Transition()
                .From(EmptyState.Instance)
                .To(ShootState)
                .Where(ToShooting)
            )
            .AddTransition(new Transition()
                .From(EmptyState.Instance)
                .To(SpecialAbilityState)
                .Where(ToSpecialAbility)
            )
            .AddTransition(new Transition()
                .From(ShootState)
                .To(SpecialAbilityState)
                .Where(ToSpecialAbility)
            )
            .AddTransition(new Transition()
                .From(SpecialAbilityState)
                .To(EmptyState.Instance)
                .Where(FromSpecialAbility)
            )
            .AddTransition(new Transition()
                .From(ShootState)
                .To(EmptyState.Instance)
                .Where(FromShooting)
            ));
        }

        public override bool EnqueueAction(Action action)
        {
            if (action != null && !action.Active)
            {
                // New shoot actions are refused while a suppressed or stunned effect is active.
                // All other kinds, and null or active actions, go to the base method.
                if (action is SoldierShootAction)
                {
                    var suppressedAction = _SoldierBody.ActionCentral.GetActiveAction(
                        a => a is EffectOverTimeSuppressed || a is EffectOverTimeStunned);

                    if (suppressedAction != null)
                        return false;

                    ShootAction = action as SoldierShootAction;
                }
                else
                    return base.EnqueueAction(action);

                _ActionsToExecute.Add(action);

                return true;
            }

            return base.EnqueueAction(action);
        }

        /// <summary>
        /// Entering the shoot state needs an action that is not Inactive; leaving it needs the
        /// action Finished.
        /// </summary>
        private bool ToShooting()
        {
            return ShootAction != null && !ShootAction.Inactive;
        }

        private bool FromShooting()
        {
            return ShootAction != null && ShootAction.Finished;
        }

        public bool IsShooting()
        {
            return ShootState.IsActive;
        }

        /// <summary>
        /// Builds the action but does not queue it. Returns null when no target is found.
        /// </summary>
        public virtual SoldierShootAction ReadyToShoot()
        {
            TargetSelector.TargetInfo targetInfo = TargetSelector.FindTarget(_Soldier);

            if (targetInfo != null)
            {
                return SoldierShootAction.Create(_Soldier, targetInfo);
            }

            return null;
        }

        /// <summary>
        /// While shooting, the target comes from the shoot action. Otherwise the base method checks
        /// the special ability target.
        /// </summary>
        public override bool HasValidTarget()
        {
            if (ShootState.IsActive)
            {
                return ShootAction.Target != null;
            }
            else
            {
                return base.HasValidTarget();
            }
        }

        /// <summary>
        /// Reached from the base OnAction when a taunt effect arrives, so a taunted soldier drops
        /// its current shot.
        /// </summary>
        public override void ResetTarget()
        {
            base.ResetTarget();

            if (ShootAction != null)
                ShootAction.Finish(true);
        }
    }
}
