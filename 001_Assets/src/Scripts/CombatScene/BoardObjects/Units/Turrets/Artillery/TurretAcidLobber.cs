/*
 * Artillery turret that lobs shells which spawn an acid trap on impact. A found target in combat
 * with a shell loaded starts a turn action. Once the turn completes, a shoot action is queued if
 * the turret can shoot, and the shoot animation's fire event throws the loaded shell and detaches
 * it. Back in combat idle, the turret triggers a reload animation whose event instantiates a new
 * hidden shell at the spawn point. _LoadedShellInstance is the shared state: null means a shot has
 * left and no new shell exists yet, which blocks new turns.
 */
using UnityEngine;

namespace Our
{
    public class TurretAcidLobber : TurretBase, TurretTurnAction.ITurnActionInstigator
    {
        private const string TAG = "TurretAcidLobber: ";

        [TooltipAttribute("AcidLobber Trap prefab. This trap is spawned on shell impact.")]
        [SerializeField]
        private GameObject _AcidLobberTrapPrefab;
        [SerializeField]
        private Transform _ShellSpawnPoint;
        [SerializeField]
        private Transform _RotationRoot;
        [SerializeField]
        private GameObject _FireParticleEffectPrefab;
        [SerializeField]
        private WeaponMortarShell _ShellPrefab;

        [SerializeField]
        [TooltipAttribute("If checked, a shell will be loaded when turret is spawned.")]
        private bool _LoadShellWhenSpawned = true;
        [SerializeField]
        protected float _RotationSpeed = 180;
        /// <summary>
        /// Trap properties are read at the turret's own level.
        /// </summary>
        protected TrapAcidLobberDataHandler.TrapAcidLobberProperties _CachedTrapProperties;

        float TurretTurnAction.ITurnActionInstigator.RotationSpeed
        {
            get
            {
                return _RotationSpeed;
            }
        }

        void TurretTurnAction.ITurnActionInstigator.RotateToTarget(MonoBehaviour target)
        {
            if (_CurrentAnimState == AnimStateBase.Combat)
            {
                // Rotation only starts while in the Combat animation state.
                TurretTurnAction.RotateToTarget(this, _RotationRoot.gameObject, target);
            }
        }

        void TurretTurnAction.ITurnActionInstigator.OnRotatedToTarget(MonoBehaviour target)
        {
            if (CanShoot())
            {
                _ActionCentral.DoAction(TurretShootAction.Create(this, target));
            }
        }

        private WeaponAcidLobberShell _LoadedShellInstance;

        public TurretAcidLobberDataHandler.AcidLobberProperties CachedAcidLobberProperties
        {
            get
            {
                return CachedTurretProperties as TurretAcidLobberDataHandler.AcidLobberProperties;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            _CachedTrapProperties = GameData.Get().TrapAcidLobberDataHandler.GetTrapProperties(_Level) as TrapAcidLobberDataHandler.TrapAcidLobberProperties;
            
            // A shell already placed under the spawn point is adopted instead of creating one.
            _LoadedShellInstance = _ShellSpawnPoint.GetComponentInChildren<WeaponAcidLobberShell>();

            if (_LoadShellWhenSpawned && _LoadedShellInstance == null)
            {
                ReloadShell();
            }

            if (_AcidLobberTrapPrefab == null)
            {
                Debug.LogError(TAG + "Acid lobber trap prefab is not set correctly on: " + gameObject.name);
            }
        }

        protected override void OnDisable()
        {
            if (_ActionCentral != null)
            {
                // Both active and queued turn actions from this turret are finished, so none
                // outlives the disabled turret.
                _ActionCentral.FinishActiveActions<TurretTurnAction>(this);
                _ActionCentral.FinishInactiveActions<TurretTurnAction>(this);
            }

            base.OnDisable();
        }

        public override void OnAction(ActionCentral actionCentral, Action action)
        {
            if (action is TurretIdleAction)
            {
                _ActionCentral.FinishActiveAction<TurretTurnAction>(this);

                // Each trigger is set only when the turret is not already in the matching state,
                // so repeated actions do not queue the same transition.
                if (_CurrentAnimState != AnimStateBase.Idle)
                    _Animator.SetTrigger("TriggerIdle");
            }
            else if (action is TurretEnterCombatAction)
            {
                if (_CurrentAnimState != AnimStateBase.Combat)
                    _Animator.SetTrigger("TriggerCombat");
            }
            else if (action is TurretTurnAction)
            {
                action.Activate(this);
            }
            else if (action is TurretShootAction)
            {
                action.Activate(this);
                _Animator.SetTrigger("TriggerShoot");
            }
            else if (action is TurretNoPowerAction)
            {
                // Losing power cancels both the turn and the shot.
                _ActionCentral.FinishActiveAction<TurretTurnAction>(this);
                _ActionCentral.FinishActiveAction<TurretShootAction>(this);

                if (_CurrentAnimState != AnimStateBase.NoPower)
                    _Animator.SetTrigger("TriggerNoPower");
            }
            else if (action is TurretDeathAction)
            {
                _Animator.SetTrigger("TriggerDestroy");
            }
            base.OnAction(actionCentral, action);
        }

        public override void Animator_Fire()
        {
            TurretShootAction shootAction = ActionCentral.GetActiveAction<TurretShootAction>();
            if (shootAction == null)
            {
                return;
            }

            // Soldiers are aimed at the world position of their current cell; other targets are
            // passed to Throw directly.
            Soldier soldier = shootAction.Target as Soldier;

            // The shell stays inactive while loaded and is activated only at the moment of firing.
            _LoadedShellInstance.gameObject.SetActive(true);

            if (soldier == null)
            {
                _LoadedShellInstance.Throw(shootAction.Target, 0.0f, CachedAcidLobberProperties._ProjectileTravelSpeed, CachedAcidLobberProperties._CoverReductionEffectiveness);
            }
            else
            {
                _LoadedShellInstance.Throw(soldier.CurrentGridCell.GetWorldPos(), 0.0f, CachedAcidLobberProperties._ProjectileTravelSpeed, CachedAcidLobberProperties._CoverReductionEffectiveness);
            }

            _LoadedShellInstance.transform.parent = null;
            // Clearing the reference makes OnEnteredCombatIdle trigger a reload and stops
            // OnTargetFound from starting turns until then.
            _LoadedShellInstance = null;

            _AudioHandler.PlayShot();

            EffectsManager.Get().SpawnParticleEffect(_FireParticleEffectPrefab, _ShellSpawnPoint.position, _ShellSpawnPoint.rotation);
        }

        public void Animator_Reload()
        {
            ReloadShell();
        }

        protected override void OnEnteredCombatIdle()
        {
            // The shot is finished once combat idle is reached, so the next target can start a new
            // turn action.
            ActionCentral.FinishActiveAction<TurretShootAction>(this);

            if (_LoadedShellInstance == null)
            {
                _Animator.SetTrigger("TriggerReload");
            }
        }

        protected override void OnTargetFound(MonoBehaviour target)
        {
            if (_CurrentAnimState == AnimStateBase.Combat && _LoadedShellInstance != null)
            {
                _ActionCentral.DoAction(TurretTurnAction.Create(this, target));
            }
        }

        protected override void OnTargetLost()
        {
            base.OnTargetLost();

            ActionCentral.FinishActiveAction<TurretTurnAction>(this);
        }

        private void ReloadShell()
        {
            if (_LoadedShellInstance != null)
            {
                Debug.Log(TAG + "Cannot reload - already loaded!");
                return;
            }

            // The prefab's object must carry a WeaponAcidLobberShell component, since that is the
            // component looked up on the copy.
            GameObject newShellObject = GameObject.Instantiate(_ShellPrefab.gameObject) as GameObject;
            _LoadedShellInstance = newShellObject.GetComponent<WeaponAcidLobberShell>();

            _LoadedShellInstance.transform.parent = _ShellSpawnPoint;

			// The shell receives the trap prefab and the turret's level, so the trap it spawns
			// matches this turret.
			_LoadedShellInstance.AcidLobberTrapPrefab = _AcidLobberTrapPrefab;
			_LoadedShellInstance._TrapLevel = _Level;

            _LoadedShellInstance.transform.Reset();

            // Hidden until Animator_Fire activates it.
            _LoadedShellInstance.gameObject.SetActive(false);
        }
    }
}
