/*
 * An abstract base for grid turrets that handles power, health, targeting and a state machine
 * driven by the animator. Awake loads the data handler and the properties for the current level.
 * Start snaps the turret to the grid, records it as an occupier and subscribes to power events.
 * State changes are requested as actions through ActionCentral (GoToIdleState, GoToCombatState,
 * GoToNoPowerState), activated in OnAction, and confirmed when the animator calls
 * OnScriptStateEnter, which finishes the action and sets _CurrentAnimState. Update is skipped once
 * the turret is dead, forces it toward Idle or NoPower under static shock or low power, and
 * otherwise runs HandleIdleAction for targeting. Damage that brings Health to 0 queues a
 * TurretDeathAction, which leads to DestroyTurret.
 */
using UnityEngine;
using Quanolix.Utility;

namespace Our
{
    /// <summary>
    /// LevelVisualsBuilder reads this component on every access, and UpdateLevelProperties needs it
    /// during Awake.
    /// </summary>
    [RequireComponent(typeof(LevelBasedVisualBuilder))]
    public abstract class TurretBase : GridPlaceableObject, IDamageReceiver, IDamager, ISpecialAbilityTarget
    {
        const string TAG = "TurretBase: ";

        /// <summary>
        /// Index passed to GetTurretProperties. Changing it at runtime should go through SetLevel.
        /// </summary>
        [SerializeField]
        protected int _Level;

        /// <summary>
        /// ID that Awake uses to look up the data handler from GameData.
        /// </summary>
        [GameDataBinder(typeof(TurretDataHandlerBase))]
        [SerializeField]
        protected string _TurretDataHandlerID;

        protected TurretDataHandlerBase _CachedDataHandler;
        /// <summary>
        /// Properties for _Level. UpdateLevelProperties refreshes them, and MaxHealth,
        /// RequiredPowerLevel, damage and command cost all read them.
        /// </summary>
        protected TurretDataHandlerBase.TurretProperties _CachedTurretProperties;

        // where power line visuals will stop to indicate some visual connection point, e.g. for Taser
        // if not given, the bound of the mesh will be used
        [SerializeField]
        protected Transform _PowerLineConnectionPoint;

        /// <summary>
        /// Only returned through PowerLineConnectionPointDistance and not used in this class.
        /// </summary>
        [SerializeField]
        protected float _PowerLineConnectionPointDistance;

        protected ActionCentral _ActionCentral;
        /// <summary>
        /// Keeps OnAction from being added to ActionCentral more than once across repeated OnEnable
        /// calls.
        /// </summary>
        private bool _ActionListenerAdded = false;
        /// <summary>
        /// Delay before target gain or loss may change state. It counts down to 0 in
        /// HandleIdleAction.
        /// </summary>
        protected float _IdleTimer = 0.0f;
        /// <summary>
        /// Random delay from _TimeToCombat before switching between Idle and Combat based on
        /// whether any soldiers exist.
        /// </summary>
        protected float _ToCombatTimer = 0.0f;
        /// <summary>
        /// Set when the Shoot state is entered and counted down while in Combat. CanShoot requires
        /// it to be 0.
        /// </summary>
        protected float _IdleBeforeShootTimer = 0.0f;

        protected Animator _Animator;
        protected AudioHandler _AudioHandler;

        /// <summary>
        /// OnScriptStateEnter casts the animator's state index straight to this enum, so these
        /// numbers must match the animator's state indices.
        /// </summary>
        protected enum AnimStateBase
        {
            NoPower = 0,
            Idle = 1,
            Combat = 2,
            Shoot = 3,
            PreparingToCombat = 4,
            LeavingCombat = 5,
        }

        protected AnimStateBase _CurrentAnimState;

        protected int _PowerLevel;
        /// <summary>
        /// Decreased in Update. When it reaches 0, HandleIdleAction searches again and sets it back
        /// to _RetargetingIntervalSeconds.
        /// </summary>
        protected float _RetargetingTimeLeft;


        [SerializeField]
        protected FloatRange _TimeToCombat = new FloatRange(0.5f, 3.0f);

        /// <summary>
        /// Multiplier that SetMaxHealth applies to the data's base health.
        /// </summary>
        private float _MaxHealthMod = 1.0f;

        private bool _IsTargetableByActiveAbility = false;
        [SerializeField]
        protected bool _IsTargetableBySpecialAbility = true;

        protected virtual void OnScriptStateEnter(int stateIndex)
        {
            // Each confirmed state finishes the action that requested it, so ActionCentral treats
            // that transition as done.
            _CurrentAnimState = (AnimStateBase)stateIndex;

            if (_CurrentAnimState == AnimStateBase.Idle)
            {
                _ActionCentral.FinishActiveAction<TurretIdleAction>(this);
            }
            else if (_CurrentAnimState == AnimStateBase.NoPower)
            {
                _ActionCentral.FinishActiveAction<TurretNoPowerAction>(this);
            }
            else if (_CurrentAnimState == AnimStateBase.Combat)
            {
                _ActionCentral.FinishActiveAction<TurretEnterCombatAction>(this);
                OnEnteredCombatIdle();

                // if we entered combat idle and already have a target, notify the start of the combat idle
                if (HasTarget())
                {
                    // A target found before the Combat animation arrived is announced here.
                    OnTargetFound(CurrentTarget);
                }
            }
            else if (_CurrentAnimState == AnimStateBase.Shoot)
            {
                // Starts the pause before the next shot allowed by CanShoot.
                _IdleBeforeShootTimer = AIData._IdleTimeToNextShoot.Random();
            }
        }


        // not used, handled by animator
        protected virtual void OnScriptStateExit(int stateIndex)
        {
        }


        // triggered by trigger from state machine
        public virtual void Animator_Fire ()
		{
		}


        /// <summary>
        /// Called with the new target when one is gained or forced, and when Combat is entered
        /// while HasTarget holds.
        /// </summary>
        protected abstract void OnTargetFound(MonoBehaviour target);


        protected MonoBehaviour CurrentTarget
        {
            get;
            private set;
        }


        /// <summary>
        /// Does nothing if the target is unchanged. Otherwise it reports the old target as lost,
        /// then reports the new one through OnTargetFound, even when the new one is null.
        /// </summary>
        protected void ResetTarget(MonoBehaviour forcedTarget)
        {
            if (CurrentTarget != forcedTarget)
            {
                if (CurrentTarget != null)
                {
                    CurrentTarget = null;
                    OnTargetLost();
                }

                CurrentTarget = forcedTarget;
                OnTargetFound(forcedTarget);
            }
        }


        /// <summary>
        /// Uses the overridable HasTarget, so a subclass decides whether clearing happens.
        /// </summary>
        protected void ResetTarget()
        {
            if (HasTarget())
            {
                CurrentTarget = null;
                OnTargetLost();
            }
        }


        protected virtual bool HasTarget()
        {
            return CurrentTarget != null;
        }

        /// <summary>
        /// Number of Animator_Fire events in one shot animation. Damage per event is divided by it,
        /// so 30 damage over 3 events gives 10 per event.
        /// </summary>
        public int FireEventsPerShotAnimation { get; private set; }

        public TurretDataHandlerBase CachedDataHandler
        {
            get { return _CachedDataHandler; }
        }


        public TurretDataHandlerBase.TurretProperties CachedTurretProperties
        {
            get { return _CachedTurretProperties; }
        }


        protected LevelBasedVisualBuilder LevelVisualsBuilder
        {
            get { return this.GetComponent<LevelBasedVisualBuilder>(); }
        }


        /// <summary>
        /// Timing ranges from the data handler, such as the enter and leave combat delays and the
        /// pause between shots.
        /// </summary>
        public TurretDataHandlerBase.AIData AIData
        {
            get { return CachedDataHandler._AIData; }
        }


        /// <summary>
        /// Falls back to the turret's own position when no connection transform is set.
        /// </summary>
        public Vector3 PowerLineConnectionPoint
        {
            get 
            {
                if (_PowerLineConnectionPoint != null)
                {
                    return _PowerLineConnectionPoint.position;
                }
                else
                {
                    return this.transform.position;
                }
            }
        }


        public float PowerLineConnectionPointDistance
        {
            get
            {
                return _PowerLineConnectionPointDistance;
            }
        }


        public float Health
        {
            get;
            set;
        }


        /// <summary>
        /// Example: _Health 200 after SetMaxHealth(50) gives 200 × 0.5 = 100.
        /// </summary>
        public float MaxHealth
        {
            get { return CachedTurretProperties._Health * _MaxHealthMod; }
        }


        public AudioHandler AudioHandler
        {
            get { return _AudioHandler; }
        }


        /// <summary>
        /// Reads true only when the settable runtime flag and the serialized permission are both
        /// true.
        /// </summary>
        public bool IsTargetableByActiveAbility
        {
            get 
            { 
                return _IsTargetableByActiveAbility && _IsTargetableBySpecialAbility; 
            }
            set 
            { 
                _IsTargetableByActiveAbility = value; 
            }
        }


        public int PowerLevel
        {
            get { return _PowerLevel; }
        }


        public int RequiredPowerLevel
        {
            get { return CachedTurretProperties._RequiredPowerLevel; }
        }


        /// <summary>
        /// Every condition must hold: a target, the Combat state, both delays at 0, and enough
        /// power.
        /// </summary>
        public bool CanShoot()
        {
            return HasTarget() && _CurrentAnimState == AnimStateBase.Combat && _IdleTimer <= 0.0f && _IdleBeforeShootTimer <= 0.0f && HasPower();
        }

        /// <summary>
        /// The data handler must be loaded before UpdateLevelProperties, which reads it.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            _AudioHandler = GetComponent<AudioHandler>();

            _Animator = GetComponentInChildren<Animator>();
            if (_Animator != null)
            {
                // Counted once here. Without an Animator the count stays at its default value.
                FireEventsPerShotAnimation = _Animator.CalculateEventCountInSingleAnimation("Animator_Fire");
            }


            _CachedDataHandler = GameData.Get().GetDataHandler<TurretDataHandlerBase>(_TurretDataHandlerID);

            UpdateLevelProperties();
        }

        protected override void Start()
        {
 			 base.Start();

             Grid grid = CombatSceneController.Get().ActiveGrid;

            // Snaps the turret to the nearest cell centre so the placement check and the occupier
            // record use grid-aligned coordinates.
            GridCell closestCell = grid.GetClosestCell(this.transform.position);
            if (closestCell != null)
            {
                this.transform.position = closestCell.GetWorldPos();
            }

            if (grid.CheckPlacement(this, this.transform.position, CachedDataHandler._GridSizeX, CachedDataHandler._GridSizeY))
            {
                grid.AddOccupier(this, this.transform.position, CachedDataHandler._GridSizeX, CachedDataHandler._GridSizeY);
                CombatSceneDelegates.Get().GridOnTurretAdded(this);
            }
            else
            {
                // On failure the turret is not recorded on the grid, but Start still goes on to
                // subscribe and compute power.
                Debug.LogError("Error placing turret " + gameObject.name + " to the grid! Check if there is no obstacle!");
            }

            // OnDestroy removes both of these subscriptions again.
            CombatSceneDelegates.Get().GridOnPowerGridStateChanged += this.OnPowerGridChanged;
            CombatSceneDelegates.Get().GridOnPowerGeneratorRemoved += this.OnPowerGeneratorRemoved;

            PowerGeneratorManager.Get().AddPowerLines (this);

            ComputePowerLevel ();

            // Picks the first random delay for the soldier-count based Idle and Combat switching.
            _ToCombatTimer = _TimeToCombat.Random();

			if (CombatSceneController.Get() is MultiplayerCombatSceneController) {
				((MultiplayerCombatSceneController)CombatSceneController.Get ()).OnLootableEmplacementObjectAdded ();
			}
		}

        /// <summary>
        /// Takes the highest power value among the cells under the turret's footprint.
        /// </summary>
        public void ComputePowerLevel()
        {
            _PowerLevel = CombatSceneController.Get().ActiveGrid.GetMaxPowerInCells(transform.position, GetGridSizeX(), GetGridSizeY());
        }

        /// <summary>
        /// Tests whether the turret's grid rectangle overlaps the generator's range rectangle.
        /// </summary>
        public bool IsPoweredBy (PowerGeneratorBase generator)
        {
            Grid grid = CombatSceneController.Get ().ActiveGrid;

            GridCell turretClosestCell = grid.GetClosestCell (transform.position);

            // compute X bounds from turret size in grid units
            int turretResultBoundsXMin;
            int turretResultBoundsXMax;
            grid.GetGridBoundsX(turretClosestCell, GetGridSizeX(), out turretResultBoundsXMin, out turretResultBoundsXMax);

            // compute Y bounds from turret size in grid units
            int turretResultBoundsYMin;
            int turretResultBoundsYMax;
            grid.GetGridBoundsY(turretClosestCell, GetGridSizeY(), out turretResultBoundsYMin, out turretResultBoundsYMax);

            GridCell generatorClosestCell = grid.GetClosestCell (generator.transform.position);

            // compute X bounds from generator range in grid units and scene units
            int generatorResultBoundsXMin;
            int generatorResultBoundsXMax;
            grid.GetGridBoundsX (generatorClosestCell, generator.RangeX, out generatorResultBoundsXMin, out generatorResultBoundsXMax);

            //compute Y bounds from generator range in grid units and scene units
            int generatorResultBoundsYMin;
            int generatorResultBoundsYMax;
            grid.GetGridBoundsY (generatorClosestCell, generator.RangeY, out generatorResultBoundsYMin, out generatorResultBoundsYMax);

            // Rectangles that only share an edge count as not overlapping. For example, turret X
            // 4..6 against generator X 6..10 gives 6 <= 6 and returns false.
            if (   turretResultBoundsXMin >= generatorResultBoundsXMax 
                || turretResultBoundsXMax <= generatorResultBoundsXMin 
                || turretResultBoundsYMin >= generatorResultBoundsYMax 
                || turretResultBoundsYMax <= generatorResultBoundsYMin)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Low power defers to OnPowerLevelLow, which by default queues NoPower only from Idle.
        /// </summary>
        private void OnPowerGridChanged ()
        {
            ComputePowerLevel();

            if (PowerLevel < RequiredPowerLevel)
            {
                OnPowerLevelLow();
            }
        }

        /// <summary>
        /// True whenever a DefenseEditorController instance exists.
        /// </summary>
        bool IsInDefenseEditor()
        {
            if (DefenseEditorController.Get() != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// In the defense editor the power level is only recalculated, and the turret is never
        /// destroyed here.
        /// </summary>
        private void OnPowerGeneratorRemoved (PowerGeneratorBase generator)
        {
            ComputePowerLevel();

            if (IsInDefenseEditor() == false)
            {
                // when directly the sum power must be at least the required power, otherwise the tower is lost
                if (PowerGeneratorManager.Get().GetMaxConnectedEnergy(this) < RequiredPowerLevel)
                {
                    // Deals full MaxHealth as raw damage, which brings Health to 0 and queues the
                    // death action.
                    TakeRawDamage(MaxHealth);
                    GameplayEventLogger.Get().SendEmplacementDestroyedByPowerOutage(CachedDataHandler.GameDataTypeID);
                }
            }
        }


        /// <summary>
        /// ActionCentral is fetched again on each enable. The turret registers with TurretManager
        /// every time it is enabled.
        /// </summary>
        protected virtual void OnEnable()
        {
            _ActionCentral = GetComponent<ActionCentral>();
            if (!_ActionListenerAdded)
            {
                _ActionCentral.AddListener(new ActionCentral.OnActionDelegate(OnAction));
                _ActionListenerAdded = true;
            }

            TurretManager.Get().Register(this);
        }


        /// <summary>
        /// The null check on ActionCentral covers objects being torn down.
        /// </summary>
        protected virtual void OnDisable()
        {
            if (_ActionCentral)
            {
                // Clears both running and queued idle and static-shock actions before queuing a
                // fresh idle action.
                _ActionCentral.FinishActiveActions<TurretIdleAction>(this);
                _ActionCentral.FinishInactiveActions<TurretIdleAction>(this);

                _ActionCentral.FinishActiveActions<EffectOverTimeStaticShock>(this);
                _ActionCentral.FinishInactiveActions<EffectOverTimeStaticShock>(this);

                GoToIdleState();
            }

            TurretManager.Get().Unregister(this);
        }


        /// <summary>
        /// Removes the delegate subscriptions so the scene events stop calling into this turret.
        /// </summary>
        void OnDestroy()
        {
            CombatSceneDelegates.Get().GridOnPowerGridStateChanged -= OnPowerGridChanged;
            CombatSceneDelegates.Get().GridOnPowerGeneratorRemoved -= this.OnPowerGeneratorRemoved;
        }


        /// <summary>
        /// Takes a percentage. 50 halves the maximum and then sets Health to full.
        /// </summary>
        public void SetMaxHealth(float percentage)
        {
            _MaxHealthMod = percentage / 100.0f;
            Health = MaxHealth;
        }


        /// <summary>
        /// Counts down the timers, drops a target that is no longer valid, and searches again when
        /// the interval has passed or no target is held in Idle, Combat or Shoot. It compares old
        /// and new targets to set delays and send notifications. Separately, it switches between
        /// Idle and Combat after _ToCombatTimer based on whether any soldiers exist.
        /// </summary>
        protected virtual void HandleIdleAction()
        {
            if (_IdleTimer > 0.0f)
            {
                // The timer is clamped at 0, so a long frame cannot make it negative.
                _IdleTimer = Mathf.Max(0, _IdleTimer - Time.deltaTime);
            }

            if (_CurrentAnimState == AnimStateBase.Combat && _IdleBeforeShootTimer > 0.0f)
            {
                _IdleBeforeShootTimer = Mathf.Max(0, _IdleBeforeShootTimer - Time.deltaTime);
            }

            MonoBehaviour oldTarget = CurrentTarget;

            // IsValidTarget rejects null, so this also runs, including OnTargetLost, when there
            // was no target at all.
            if (IsValidTarget(CurrentTarget) == false)
            {
                CurrentTarget = null;
                OnTargetLost();
            }

            if ((_RetargetingTimeLeft <= 0)
                || (!HasTarget() && (_CurrentAnimState == AnimStateBase.Idle || _CurrentAnimState == AnimStateBase.Combat || _CurrentAnimState == AnimStateBase.Shoot)))
            {
                _RetargetingTimeLeft = CachedTurretProperties._RetargetingIntervalSeconds;
                CurrentTarget = FindTarget();
            }

            // Example in Idle: gaining a first target sets a random enter-combat delay, and losing
            // it sets the delay to 0.
            if (CurrentTarget != oldTarget)
            {
                bool got_no_target = (HasTarget() == false);
                bool never_had_target = HasTarget() && oldTarget == null;
                bool had_different_target = HasTarget() && oldTarget != null;

                if (_CurrentAnimState == AnimStateBase.Idle)
                {
                    if (got_no_target)
                    {
                        _IdleTimer = 0.0f;
                    }
                    else if (never_had_target)
                    {
                        _IdleTimer = AIData._IdleTimeToEnterCombat.Random();
                    }
                }
                else if (_CurrentAnimState == AnimStateBase.Combat || _CurrentAnimState == AnimStateBase.PreparingToCombat || _CurrentAnimState == AnimStateBase.Shoot)
                {
                    // In a combat state, a lost target starts the leave-combat delay. A new or
                    // different target clears the delay and is announced.
                    if (got_no_target)
                    {
                        _IdleTimer = AIData._IdleTimeToLeaveCombat.Random();
                        OnTargetLost();
                    }
                    else if (never_had_target || had_different_target)
                    {
                        _IdleTimer = 0.0f;
                        OnTargetFound(CurrentTarget);
                    }
                }
            }

            // 2016-06-29, animation triggers from Melee States

            if (_CurrentAnimState == AnimStateBase.Idle)
            {
                // Only whether any soldier exists matters here, not whether this turret has a
                // target.
                if (GameObjectManager<Soldier, SoldierManager>.Get().AllSoldiers.Count > 0)
                {
                    if (_ToCombatTimer > 0.0f)
                    {
                        _ToCombatTimer -= Time.deltaTime;
                    }
                    else
                    {
                        GoToCombatState();
                        _ToCombatTimer = _TimeToCombat.Random();
                    }
                }
            }
            else if (_CurrentAnimState == AnimStateBase.Combat)
            {
                if (GameObjectManager<Soldier, SoldierManager>.Get().AllSoldiers.Count == 0)
                {
                    if (_ToCombatTimer > 0.0f)
                    {
                        _ToCombatTimer -= Time.deltaTime;
                    }
                    else
                    {
                        GoToIdleState();
                        _ToCombatTimer = _TimeToCombat.Random();
                    }
                }
            }
        }


        /// <summary>
        /// Queues the idle action and clears both delays. The state itself changes only when the
        /// animator enters Idle.
        /// </summary>
        protected void GoToIdleState()
        {
            _ActionCentral.DoAction(TurretIdleAction.Create(this));
            _IdleTimer = 0.0f;
            _IdleBeforeShootTimer = 0.0f;
        }


        /// <summary>
        /// Only works from Idle, so a turret in another state must reach Idle before it can enter
        /// combat.
        /// </summary>
        protected void GoToCombatState()
        {
            if (_CurrentAnimState != AnimStateBase.Idle)
            {
                return;
            }
			
            _ActionCentral.DoAction(TurretEnterCombatAction.Create(this));
            _IdleTimer = 0.0f;
            _IdleBeforeShootTimer = 0.0f;
        }


        /// <summary>
        /// Also only works from Idle. This is why Update first forces Combat or Shoot to Idle and
        /// applies NoPower on a later frame.
        /// </summary>
        protected void GoToNoPowerState()
        {
            if (_CurrentAnimState != AnimStateBase.Idle)
            {
                return;
            }

            _ActionCentral.DoAction(TurretNoPowerAction.Create(this));
        }


        /// <summary>
        /// Runs nothing once the turret is dead. Under static shock or without power it steps down
        /// toward NoPower and skips targeting. When power returns to a NoPower turret it finishes
        /// that action and goes back to Idle.
        /// </summary>
        protected virtual void Update()
        {
            // no action if dead
            if (IsDead())
            {
                return;
            }

            _RetargetingTimeLeft -= Time.deltaTime;

            bool staticShockActive = (_ActionCentral.GetActiveAction<EffectOverTimeStaticShock>() != null);
            if (staticShockActive || !HasPower())
            {
                // force into idle
                if (_CurrentAnimState == AnimStateBase.Combat || _CurrentAnimState == AnimStateBase.Shoot)
                {
                    GoToIdleState();
                }
                else if (_CurrentAnimState == AnimStateBase.Idle)
                {
                    GoToNoPowerState();
                }

                return;
            }

            // not under special influence of external effect, can proceed with the action handling

            if (_CurrentAnimState == AnimStateBase.NoPower)
            {
                _ActionCentral.FinishActiveAction<TurretNoPowerAction>(this);
                GoToIdleState();
            }
            else
            {
                HandleIdleAction();
            }
        }


        /// <summary>
        /// Health is reset to full, so SetLevel also heals the turret.
        /// </summary>
        private void UpdateLevelProperties()
        {
            _CachedTurretProperties = _CachedDataHandler.GetTurretProperties(_Level);

            Health = MaxHealth;

            LevelVisualsBuilder.SetVisualLevel(_Level);
        }


        /// <summary>
        /// A fraction from 0 to 1 of the current maximum.
        /// </summary>
        public float GetRelativeHealth()
        {
            return Health / MaxHealth;
        }


        public ActionCentral GetActionCentral()
        {
            return ActionCentral;
        }

        /// <summary>
        /// Ignores damage once Health is at or below 0, so the death action is queued only once.
        /// Health is clamped to 0.
        /// </summary>
        public void TakeRawDamage(float damage)
        {
            if (Health > 0)
            {
                Health -= damage;

                if (Health <= 0)
                {
                    Health = 0;

                    _ActionCentral.DoAction(TurretDeathAction.Create(this));
                }
            }
        }


        /// <summary>
        /// Returns the full amount requested, whatever health was left.
        /// </summary>
        public float TakeDamage(float damage)
        {
            TakeRawDamage(damage);

            return damage;
        }


        public void ShowDamage(float damage)
        {

        }


        public bool HasPower()
        {
            return PowerLevel >= RequiredPowerLevel;
        }


        public bool IsAlive()
        {
            return Health > 0;
        }


        public bool IsDead()
        {
            return !IsAlive();
        }


        /// <summary>
        /// Uses the grid cell distance to the target, then divides by the fire events per shot.
        /// </summary>
        public float GetDamageOverDistance(MonoBehaviour target)
        {
            int dist = CombatSceneController.Get().ActiveGrid.GetGridDistance(this.transform.position, target.transform.position);
            return CachedTurretProperties.CalcDamageOverDistance(dist) / FireEventsPerShotAnimation;
        }


        public float GetDamageOverDistance(int distance)
        {
            return CachedTurretProperties.CalcDamageOverDistance(distance) / FireEventsPerShotAnimation;
        }


        public void SetLevel(int level)
        {
            _Level = level;
            UpdateLevelProperties();
        }


        /// <summary>
        /// Depends only on being alive and on the ability targeting turrets.
        /// IsTargetableByActiveAbility is not checked.
        /// </summary>
        public bool CanBeTargetedBy(SpecialAbilityBase specialAbility)
        {
            bool targetable = specialAbility.TargetTurret ? IsAlive() : false;
            return targetable;
        }


        public ActionCentral ActionCentral
        {
            get { return _ActionCentral; }
        }


        Transform ISpecialAbilityTarget.transform
        {
            get { return transform; }
        }


        //////////////////////////////////////////////////////////////
        // Actions
        //


        public virtual void OnAction(ActionCentral actionCentral, Action action)
        {
            // Idle and NoPower drop the current target. Death ends all active actions and destroys
            // the turret. Taunt forces the taunter as the target. Static shock drops the target
            // and forces Idle.
            if (action is TurretIdleAction)
            {
                action.Activate(this);
                _IdleTimer = 0.0f;

                CurrentTarget = null;
            }
            else if (action is TurretEnterCombatAction)
            {
                action.Activate(this);
            }
            else if (action is TurretNoPowerAction)
            {
                action.Activate(this);

                CurrentTarget = null;
            }
            else if (action is TurretDeathAction)
            {
                // The death action is finished before every remaining active action, using a
                // predicate that matches all of them.
                action.Finish(this);

                // finish all by custom predicate
				_ActionCentral.FinishActiveActions(this, a => true);
				
				DestroyTurret ();
            }
            else if (action is EffectOverTimeTaunted)
            {
                ResetTarget((action as EffectOverTimeTaunted).TauntedBy);
            }
            else if (action is EffectOverTimeStaticShock)
            {
                ResetTarget();

                if (_CurrentAnimState != AnimStateBase.Idle && _CurrentAnimState != AnimStateBase.NoPower)
                {
                    GoToIdleState();
                }
            }
        }


        //////////////////////////////////////////////////////////////
        // Gameplay
        //


        // can be re-implemented to do filtering of the targets,
        // e.g. "towers can attack other towers" on demo lvl 2
        protected virtual bool IsValidTarget(MonoBehaviour target)
        {
            // Null is rejected before TargetSelector is asked.
            return target != null && TargetSelector.IsValidTarget(this, target);
        }


        protected bool IsCurrentTargetValid()
        {
            return IsValidTarget(CurrentTarget);
        }


        protected virtual MonoBehaviour FindTarget()
        {
            // Returns null when the selector finds nothing.
            TargetSelector.TargetInfo ti = TargetSelector.FindTarget(this);
            return ti != null ? ti._Target : null;
        }


        protected virtual void OnTargetLost()
        {
        }


        /// <summary>
        /// Called every time the animator enters Combat, before the OnTargetFound check.
        /// </summary>
        protected virtual void OnEnteredCombatIdle()
        {
        }


        protected virtual void OnPowerLevelLow()
        {
            GoToNoPowerState();
        }


        /// <summary>
        /// Shared cleanup for all destroy paths: drops the target, destroys the HUD anchor objects
        /// and power lines, and unregisters the turret.
        /// </summary>
        protected virtual void RemoveFromGame()
        {
            CurrentTarget = null;

            // clean up HUD anchors
            Our.UI.HUDWorldSpaceAnchor[] anchors = GetComponentsInChildren<Our.UI.HUDWorldSpaceAnchor>();
            foreach (Component anchor in anchors)
            {
                Destroy(anchor.gameObject);
            }

            // clean up power lines
            PowerGeneratorManager.Get().RemovePowerLines(this);
            TurretManager.Get().Unregister(this);

            // Grid and delegate updates are skipped while the app is shutting down.
            if (!App.IsShuttingDown)
            {
                Grid grid = CombatSceneController.Get().ActiveGrid;
                grid.RemoveOccupier(this, transform.position, GetGridSizeX(), GetGridSizeY());

                CombatSceneDelegates.Get().GridOnTurretRemoved(this);
            }
        }


        /// <summary>
        /// Gives command points and then plays the sinking animation, which destroys the object.
        /// </summary>
        public virtual void DestroyTurret()
        {
            RemoveFromGame();

            AddCommandPoints();

            if (CombatSceneController.Get() is MultiplayerCombatSceneController)
            {
                ((MultiplayerCombatSceneController)CombatSceneController.Get()).OnLootableEmplacementObjectDestroyed();
            }

            StartCoroutine(AnimateDestruction());
        }


        public virtual void DestroyTurretImmediate()
        {
            RemoveFromGame();

            AddCommandPoints();

            Destroy(gameObject);
        }


        /// <summary>
        /// Removes the turret without returning command points.
        /// </summary>
        public virtual void DestroyTurretOnly()
        {
            RemoveFromGame();

            Destroy(gameObject);
        }


        public override bool CheckPlacement(GridCell cell)
        {
            return cell.CheckPlacement(this);
        }


        public override bool IsGridObstacle()
        {
            return false;
        }


        /// <summary>
        /// Occupies its cells for collision but is not reported as a grid obstacle.
        /// </summary>
        public override bool IsGridCollision()
        {
            return true;
        }


        public override int GetGridSizeX()
        {
            return CachedDataHandler._GridSizeX;
        }


        public override int GetGridSizeY()
        {
            return CachedDataHandler._GridSizeY;
        }


        protected void AddCommandPoints()
        {
            // Adds the turret's command point cost, using the connection point as the position.
            CombatSceneController.Get().IncreaseCommandPoints(PowerLineConnectionPoint, _CachedTurretProperties._CommandPointsCost);
        }


        [SerializeField]
        float _DestructionAnimDelay = 1.5f; 
        /// <summary>
        /// After the delay the turret sinks at 0.8 units per second and is destroyed past 2 units,
        /// about 2.5 seconds.
        /// </summary>
        protected System.Collections.IEnumerator AnimateDestruction()
        {   
            yield return new WaitForSeconds(_DestructionAnimDelay); 

            float moveDistance = 0.0f;
            float stopDistance = 2.0f;
            float moveSpeed = 0.8f;

            float shakeDistance = 0.0f;
            float shakePhase = 0.0f;
            float shakeRate = 10.0f;

            Vector3 startPos = transform.position;

            // Projects the camera's forward direction onto the plane perpendicular to the turret's
            // up, then builds a right vector for the sideways offset.
            Vector3 forward = Camera.main.transform.forward - Vector3.Dot(Camera.main.transform.forward, transform.up) * transform.up;
            Vector3 right = Vector3.Cross(forward.normalized, transform.up);

            for (;;)
            {
                moveDistance += Time.deltaTime * moveSpeed;
                shakePhase += Time.deltaTime * 2.0f * Mathf.PI * shakeRate;

                Vector3 pos = startPos + shakeDistance * Mathf.Sin(shakePhase) * right;
                pos.y -= moveDistance;

                transform.position = pos;

                if (moveDistance > stopDistance)
                {   
                    Destroy(gameObject);
                    yield break;
                }

                yield return new WaitForEndOfFrame();
            }
        }
    }
}
