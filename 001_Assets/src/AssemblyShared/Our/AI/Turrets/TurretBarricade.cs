/*
 * A grid turret that stuns every soldier in range for a limited active window and then must
 * recharge before it can do so again. The base turret's Update calls the overridden
 * HandleIdleAction each frame while the turret is powered. That method fills _CachedTargets
 * through FindTarget, sends stun on or off to those soldiers, and moves the animator between Idle
 * and Combat based on IsActivated. This Update adds frame time to _TimeActive while in Combat and
 * to _TimeCharging while Idle. After _DurationRecharge seconds of Idle, _TimeActive goes back to 0
 * so the stun can start again.
 */
using UnityEngine;
using System.Collections.Generic;
using Quanolix.Utility;

namespace Our
{
    /// <summary>
    /// HasTarget is replaced by the activation timers, and HandleIdleAction does not call the base
    /// version, so the base retargeting and CurrentTarget logic is not used here.
    /// </summary>
    public class TurretBarricade : TurretBase
    {
        const string TAG = "TurretBarricade: ";

        /// <summary>
        /// Seconds spent in Combat since the last recharge. A value of 0 means the stun is ready,
        /// and reaching _DurationActive means it is used up.
        /// </summary>
        private float _TimeActive = 0;
        /// <summary>
        /// Seconds spent Idle since combat was last entered. It is set to 0 when a
        /// TurretEnterCombatAction arrives.
        /// </summary>
        private float _TimeCharging = 0;
        /// <summary>
        /// Soldiers that FindTarget found in range. EndStunEffect releases them and clears the
        /// list, so it must hold exactly the soldiers that were sent a stun.
        /// </summary>
        private List<Soldier> _CachedTargets = new List<Soldier>();

        /// <summary>
        /// Example with _DurationActive 5: it is true at 0 when soldiers are cached, and true from
        /// 0.1 to 4.9. From 5 on it is false until Update puts _TimeActive back to 0.
        /// </summary>
        protected bool IsActivated()
        {
            if (_TimeActive == 0 && _CachedTargets.Count > 0)
            {
                return true;
            }
            else if (_TimeActive > 0 && _TimeActive < CachedTurretBarricadeProperties._DurationActive)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// The base calls HasTarget from CanShoot, ResetTarget and OnScriptStateEnter, so all of
        /// them use the activation window instead of a real target.
        /// </summary>
        protected override bool HasTarget()
        {
            return IsActivated();
        }


        protected override bool IsValidTarget(MonoBehaviour target)
        {
            return true;
        }


        public TurretBarricadeDataHandler.TurretBarricadeProperties CachedTurretBarricadeProperties
        {
            get { return (TurretBarricadeDataHandler.TurretBarricadeProperties)_CachedTurretProperties; }
        }


        /// <summary>
        /// base.Update runs first, including HandleIdleAction, so the timers here change after this
        /// frame's stun decision.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if (_CurrentAnimState == AnimStateBase.Idle)
            {
                _TimeCharging += Time.deltaTime;

                // _TimeCharging keeps growing while Idle, so once past the recharge time
                // _TimeActive is put back to 0 on every Idle frame.
                if (_TimeCharging > CachedTurretBarricadeProperties._DurationRecharge)
                {
                    _TimeActive = 0;
                }
            }
            else if (_CurrentAnimState == AnimStateBase.Combat)
            {
                _TimeActive += Time.deltaTime;
            }
        }


        protected override void RemoveFromGame()
        {
            // Releases stunned soldiers before the turret leaves the grid.
            EndStunEffect();

            base.RemoveFromGame();
        }


        protected override void OnDisable()
        {
            // Disabling the turret would otherwise leave soldiers stunned, because no further
            // frame would send stun off.
            EndStunEffect();

            base.OnDisable();
        }

        ////////////////////////////////////////
        // actions
        //

        public override void OnAction(ActionCentral actionCentral, Action action)
        {
            // Sets the animator trigger before base.OnAction activates the action. Each trigger is
            // skipped when the turret is already in that state, except destroy.
            if (action is TurretIdleAction)
            {
                if (_CurrentAnimState != AnimStateBase.Idle)
                {
                    _Animator.SetTrigger("TriggerIdle");
                }
            }
            else if (action is TurretEnterCombatAction)
            {
                // Entering combat restarts the recharge count.
                _TimeCharging = 0;

                if (_CurrentAnimState != AnimStateBase.Combat)
                {
                    _Animator.SetTrigger("TriggerCombat");
                }
            }
            else if (action is TurretNoPowerAction)
            {
                if (_CurrentAnimState != AnimStateBase.NoPower)
                {
                    _Animator.SetTrigger("TriggerNoPower");
                }
            }
            else if (action is TurretDeathAction)
            {
                _Animator.SetTrigger("TriggerDestroy");
            }

            base.OnAction(actionCentral, action);
        }

        /// <summary>
        /// Plays the shot sound only while a TurretShootAction is active.
        /// </summary>
        protected void PlayShootEffect()
        {
            TurretShootAction action = _ActionCentral.GetActiveAction<TurretShootAction>();
            if (action == null)
            {
                return;
            }

            if (_AudioHandler != null)
            {
                _AudioHandler.PlayShot();
            }
        }

        protected override void HandleIdleAction()
        {
            if (_IdleTimer > 0.0f)
            {
                _IdleTimer = Mathf.Max(0, _IdleTimer - Time.deltaTime);
            }

            if (_CurrentAnimState == AnimStateBase.Combat && _IdleBeforeShootTimer > 0.0f)
            {
                _IdleBeforeShootTimer = Mathf.Max(0, _IdleBeforeShootTimer - Time.deltaTime);
            }

            // _TimeActive is never negative, so this holds both while ready at 0 and during the
            // active window. The stun is sent again every such frame.
            if (_TimeActive >= 0 && _TimeActive < CachedTurretBarricadeProperties._DurationActive)
            {
                BeginStunEffect();
            }
            else if (_CachedTargets.Count > 0)
            {
                EndStunEffect();
            }
            
            if (_CurrentAnimState == AnimStateBase.Idle)
            {
                // Starts combat once soldiers are cached and the base idle delay has run out.
                if (HasTarget() && _IdleTimer <= 0.0f)
                {
                    GoToCombatState();
                    AudioHandler.PlayClip("turn_on");
                }
            }
            else if (_CurrentAnimState == AnimStateBase.Combat)
            {
                if (!HasTarget() && _IdleTimer <= 0.0f)
                {
                    GoToIdleState();
                    AudioHandler.PlayClip("turn_off");
                }
            }
        }


        /// <summary>
        /// Fills _CachedTargets as a side effect and always returns null.
        /// </summary>
        protected override MonoBehaviour FindTarget()
        {
            Grid grid = CombatSceneController.Get().ActiveGrid;
            TargetSelector.FindSoldiersInRange(grid, this.transform.position, _CachedTurretProperties.MaxRange, _CachedTurretProperties.MaxRange, _CachedTargets);
            return null;
        }


        ////////////////////////////////////////
        // stun
        //


        private void BeginStunEffect()
        {
            // Searches again before each stun, so soldiers that came into range are included.
            FindTarget();
            SendStunToSoldiers(_CachedTargets, true);
        }


        private void EndStunEffect()
        {
            // Sends stun off before clearing the list. In the other order nobody would be
            // released.
            SendStunToSoldiers(_CachedTargets, false);
            _CachedTargets.Clear();
        }


        /// <summary>
        /// Passes this turret as the stun source. Each soldier is expected to carry a SoldierBrain.
        /// </summary>
        protected void SendStunToSoldiers(List<Soldier> soldiers, bool stunned)
        {     
            foreach (Soldier soldier in soldiers)
            {
                SoldierBrain brain = soldier.GetComponent<SoldierBrain>();

                brain.Impulses.Stun(stunned, this);
            }
        }


        /// <summary>
        /// The base calls this when the animator enters Combat while the stun is active. It queues
        /// another TurretEnterCombatAction, which again sets _TimeCharging to 0.
        /// </summary>
        protected override void OnTargetFound(MonoBehaviour target)
        {
            if (_CurrentAnimState == AnimStateBase.Combat)
            {
                _ActionCentral.DoAction(TurretEnterCombatAction.Create(this));
            }
        }
    }
}
