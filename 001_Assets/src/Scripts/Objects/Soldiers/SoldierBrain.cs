/*
 * Drives a soldier through nested state machines. The outer AI machine goes from spawning to a
 * combat loop and then to death; while the soldier lives, the combat loop updates the movement and
 * combat machines each frame. EnqueueAction collects the actions requested during a frame and
 * records the latest of each kind in a property that the transition predicates read. Update hands
 * the collected actions to SoldierBody.ProcessAction after the machines run, then clears the list.
 * Subclasses supply the idle state and the combat machine.
 */
using System;
using UnityEngine;
using Our;
using System.Collections.Generic;

namespace Our
{
    public abstract class SoldierBrain : MonoBehaviour
    {
        public Soldier _Soldier;
        public SoldierBody _SoldierBody;
        
        public SoldierBrainImpulses Impulses { get; private set; }

        private StateMachine AiStateMachine { get; set; }

        private StateMachine MovementStateMachine { get; set; }

        private StateMachine CombatStateMachine { get; set; }

        public SpawnState SpawnState { get; private set; }

        public BaseState IdleState { get; private set; }

        public StunState StunState { get; private set; }

        public MoveState MoveState { get; private set; }

        public IdleFlyingState IdleFlyingState { get; private set; }

        public SpecialAbilityState SpecialAbilityState { get; protected set; }

        public DeathState DeathState { get; private set; }

        public SoldierSpawnAction SpawnAction { get; set; }

        public SoldierDeathAction DeathAction { get; set; }

        public SoldierIdleAction IdleAction { get; set; }

        public SoldierStunAction StunAction { get; set; }

        public SoldierMoveAction MoveAction { get; set; }

        public FlyingAction FlyingAction { get; set; }

        public SoldierSpecialAbilityAction SpecialAbilityAction { get; set; }

        /// <summary>
        /// True from the moment a stun action is recorded until that action finishes.
        /// </summary>
        public bool IsStunned
        {
            get
            {
                return StunAction != null && !StunAction.Finished;
            }
        }

        /// <summary>
        /// Actions collected since the last Update, in the order they were enqueued.
        /// </summary>
        protected List<Action> _ActionsToExecute = new List<Action>();

        private void Awake()
        {
            // Both components are looked up before the machines are built, because the factories
            // pass _SoldierBody to their states.
            _Soldier = GetComponent<Soldier>();
            _SoldierBody = GetComponent<SoldierBody>();

            // Movement comes first because it creates IdleState and the other movement states. The
            // AI machine is built last.
            MovementStateMachine = CreateMovementStateMachine();
            CombatStateMachine = CreateCombatStateMachine();
            AiStateMachine = CreateAiStateMachine();

            Impulses = new SoldierBrainImpulses(this);

            // Queued during Awake so the first Update hands it to the body.
            EnqueueAction(SoldierSpawnAction.Create(_Soldier));
        }

        protected void Start()
        {
            // This registration is undone in OnDestroy.
            _SoldierBody.ActionCentral.AddListener(OnAction);
        }

        protected void OnDestroy()
        {
            _SoldierBody.ActionCentral.RemoveListener(OnAction);
        }

        protected virtual void Update()
        {
            AiStateMachine.Update();

            // The machines have already run, so actions they enqueued this frame are processed in
            // the same Update.
            foreach (var action in _ActionsToExecute)
                _SoldierBody.ProcessAction(action);

            _ActionsToExecute.Clear();
        }

        /// <summary>
        /// Stun can be entered only from Idle. Leaving it needs an IdleAction that is not Inactive;
        /// the stun finishing is not enough.
        /// </summary>
        protected virtual StateMachine CreateMovementStateMachine()
        {
            IdleState = CreateIdleState();
            MoveState = new MoveState(this._SoldierBody);
            IdleFlyingState = new IdleFlyingState(_SoldierBody);
            StunState = new StunState(this);

            return new StateMachine()
            .Default(IdleState)
            .AddTransition(new Transition()
                .From(IdleState)
                .To(MoveState)
                .Where(ToMoving)
            )
            .AddTransition(new Transition()
                .From(MoveState)
                .To(IdleState)
                .Where(ToIdle)
            )
            .AddTransition(new Transition()
                .From(IdleState)
                .To(IdleFlyingState)
                .Where(ToIdleFlying)
            )
            .AddTransition(new Transition()
                .From(MoveState)
                .To(IdleFlyingState)
                .Where(ToIdleFlying)
            )
            .AddTransition(new Transition()
                .From(IdleFlyingState)
                .To(IdleState)
                .Where(ToIdle)
            )
            .AddTransition(new Transition()
                .From(IdleFlyingState)
                .To(MoveState)
                .Where(ToMoving)
            )
            .AddTransition(new Transition()
                .From(IdleState)
                .To(StunState)
                .Where(ToStun)
            )
            .AddTransition(new Transition()
                .From(StunState)
                .To(IdleState)
                .Where(ToIdle)
            );
        }

        protected virtual StateMachine CreateAiStateMachine()
        {
            SpawnState = new SpawnState(_SoldierBody);
            DeathState = new DeathState(_SoldierBody);

            StateMachine combatLoop = new StateMachine();
            // The combat loop holds no states of its own. Its update drives the movement and
            // combat machines side by side.
            combatLoop.OnUpdate = () =>
            {
                UpdateConcurrentStateMachine();
            };

            return new StateMachine()
            .Default(SpawnState)
            .AddTransition(new Transition()
                .From(SpawnState)
                .To(combatLoop)
                .Where(HasSpawned)
            )
            .AddTransition(new Transition()
                .From(combatLoop)
                .To(DeathState)
                .Where(ToDying)
            );
        }

        /// <summary>
        /// Impulse handling is bracketed by StartUpdate and EndUpdate each frame. A dead soldier
        /// enqueues a death action instead of updating movement and combat; ToDying then moves the
        /// AI machine to DeathState.
        /// </summary>
        private void UpdateConcurrentStateMachine()
        {
            Impulses.StartUpdate();

            if (_Soldier.IsDead())
            {
                EnqueueAction(SoldierDeathAction.Create(_Soldier));
            }
            else
            {
                MovementStateMachine.Update();
                CombatStateMachine.Update();
            }

            Impulses.EndUpdate();
        }

        protected abstract BaseState CreateIdleState();

        protected abstract StateMachine CreateCombatStateMachine();

        /// <summary>
        /// Returns true when the action is queued. Null or active actions are refused, and moves
        /// are refused while a stunned effect is active. Recognised kinds replace their matching
        /// property; other kinds are still queued.
        /// </summary>
        public virtual bool EnqueueAction(Action action)
        {
            if (action != null && !action.Active)
            {
                if (action is SoldierMoveAction)
                {
                    var suppressedAction = _SoldierBody.ActionCentral.GetActiveAction<EffectOverTimeStunned>();

                    if (suppressedAction != null)
                        return false;

                    MoveAction = action as SoldierMoveAction;
                }
                else if (action is FlyingAction)
                    FlyingAction = action as FlyingAction;
                else if (action is SoldierIdleAction)
                    IdleAction = action as SoldierIdleAction;
                else if (action is SoldierSpecialAbilityAction)
                    SpecialAbilityAction = action as SoldierSpecialAbilityAction;
                else if (action is SoldierSpawnAction)
                    SpawnAction = action as SoldierSpawnAction;
                else if (action is SoldierDeathAction)
                    DeathAction = action as SoldierDeathAction;
                else if (action is SoldierStunAction)
                    StunAction = action as SoldierStunAction;

                _ActionsToExecute.Add(action);

                return true;
            }

            return false;
        }

        private bool HasSpawned()
        {
            return SpawnAction != null && SpawnAction.Finished;
        }

        private bool ToIdle()
        {
            return IdleAction != null && !IdleAction.Inactive;
        }

        private bool ToStun()
        {
            return StunAction != null && !StunAction.Finished;
        }

        private bool ToIdleFlying()
        {
            return FlyingAction != null && !FlyingAction.Inactive;
        }

        protected bool ToSpecialAbility()
        {
            return SpecialAbilityAction != null && !SpecialAbilityAction.Finished;
        }

        protected bool FromSpecialAbility()
        {
            return SpecialAbilityAction != null && SpecialAbilityAction.Finished;
        }

        private bool ToMoving()
        {
            return MoveAction != null && !MoveAction.Inactive;
        }

        public bool ToDying()
        {
            return DeathAction != null && !DeathAction.Inactive;
        }

        /// <summary>
        /// Depends on the subclass having set SpecialAbilityState in CreateCombatStateMachine.
        /// </summary>
        public virtual bool HasValidTarget()
        {
            return SpecialAbilityState.IsActive && SpecialAbilityAction.Target != null;
        }

        /// <summary>
        /// A taunt effect clears the target. What that means is left to ResetTarget.
        /// </summary>
        protected virtual void OnAction(ActionCentral actionCentral, Action action)
        {
            if (action is EffectOverTimeTaunted)
            {
                ResetTarget();
            }
        }

        /// <summary>
        /// Does nothing here; ShootingSoldierBrain finishes its shoot action.
        /// </summary>
        public virtual void ResetTarget()
        {

        }
    }
}
