/*
 * Controls a mortar turret that holds one shell at a time, parented under its spawn point. Awake
 * adopts a shell already placed there or loads a new one. A target found in Combat starts a turn
 * action only while a shell is loaded, and once the mortar faces the target a shoot action is
 * queued. The fire animation event throws the loaded shell and clears the reference. The next
 * return to combat idle then triggers the reload animation, whose event calls ReloadShell through
 * the animator proxy.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Our
{
public class TurretMortar : TurretBase, TurretTurnAction.ITurnActionInstigator
{
	private const string TAG = "TurretMortar: ";
	
	[SerializeField]
	private Transform _ShellSpawnPoint = null;
	
	[SerializeField]
	private Transform _RotationRoot = null;
	
	[SerializeField]
	private float _RotationSpeed = 180.0f;
	
	[SerializeField]
	[FormerlySerializedAs("_FireParticleEffect")]
	private GameObject _FireParticleEffectPrefab = null;
	
	[SerializeField]
	private WeaponMortarShell _ShellPrefab = null;
	
	[Tooltip("If checked, a shell will be loaded when turret is spawned.")]
	[SerializeField]
	private bool _LoadShellWhenSpawned = true;
	
	/// <summary>
	/// Null means the mortar is empty. OnTargetFound, OnEnteredCombatIdle and ReloadShell all
	/// branch on this.
	/// </summary>
	protected WeaponMortarShell _LoadedShellInstance = null;
	
	float TurretTurnAction.ITurnActionInstigator.RotationSpeed
	{
		get { return _RotationSpeed; }
	}

	void TurretTurnAction.ITurnActionInstigator.RotateToTarget(MonoBehaviour target)
	{
		// Turning happens only in the Combat state, not while in Shoot.
		if (_CurrentAnimState == AnimStateBase.Combat)
		{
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

	public TurretMortarDataHandler.MortarProperties CachedMortarProperties
	{
		get { return CachedTurretProperties as TurretMortarDataHandler.MortarProperties; }
	}

	public override void OnAction(ActionCentral actionCentral, Action action)
	{
		if (action is TurretIdleAction)
		{
			_ActionCentral.FinishActiveAction<TurretTurnAction>(this);

			if (_CurrentAnimState != AnimStateBase.Idle)
			{
				_Animator.SetTrigger("TriggerIdle");
			}
		}
		else if (action is TurretEnterCombatAction)
		{
			if (_CurrentAnimState != AnimStateBase.Combat)
			{
				_Animator.SetTrigger("TriggerCombat");
			}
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
			_ActionCentral.FinishActiveAction<TurretTurnAction>(this);
			_ActionCentral.FinishActiveAction<TurretShootAction>(this);

			if (_CurrentAnimState != AnimStateBase.NoPower)
			{
				_Animator.SetTrigger("TriggerNoPower");
			}
		}
		else if (action is TurretDeathAction)
		{
			_Animator.SetTrigger("TriggerDestroy");
			AudioHandler.PlayClip("death");
		}
		
		base.OnAction(actionCentral, action);
	}

	public override void Animator_Fire()
	{
		TurretShootAction shootingAction = this.ActionCentral.GetActiveAction<TurretShootAction>();
		if (shootingAction == null)
		{
			return;
		}
		MonoBehaviour target = shootingAction.Target;
		Soldier soldier = shootingAction.Target as Soldier;
		
		// A soldier in cover is hit by aiming at the cover instead, so the shell lands on the
		// cover's cell and damage is computed against it.
		if (soldier != null)
		{
			soldier.AudioHandler.PlayMortarIncoming();
			Cover cover = soldier.GetCurrentCover();
			
			if (cover != null)
			{
				target = cover;
			}
		}
		
		float damage = GetDamageOverDistance(target);
		// The shell aims at the centre of the nearest cell, not at the exact target position.
		Vector3 cellCenter = Grid.GetActiveGrid().GetClosestCell(target.transform.position).GetWorldPos();
	
		// Splash damage is the direct damage times the splash coefficient. For example, damage 40
		// with a coefficient of 0.5 gives splash 20.
		_LoadedShellInstance.Throw(cellCenter, damage, CachedMortarProperties._SplashDamageCoefficient * damage, CachedMortarProperties._ProjectileTravelSpeed,
			CachedMortarProperties._CoverReductionEffectiveness);
		_LoadedShellInstance.transform.parent = null;
		// Detaching the shell lets it fly independently. Clearing the reference marks the mortar
		// empty, so a reload is needed before the next shot.
		_LoadedShellInstance = null;
		
		EffectsManager.Get().SpawnParticleEffect(_FireParticleEffectPrefab, _ShellSpawnPoint.position, _ShellSpawnPoint.rotation);
		if (_AudioHandler != null)
		{
			_AudioHandler.PlayShot();
		}
	}

	public void Animator_Reload()
	{
		ReloadShell();
	}

	protected override void OnEnteredCombatIdle()
	{
		this.ActionCentral.FinishActiveAction<TurretShootAction>(this);
		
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
		this.ActionCentral.FinishActiveAction<TurretTurnAction>(this);
	}

	protected void Awake()
	{
		base.Awake();
		// A shell already placed under the spawn point counts as loaded, so no new one is spawned
		// for it.
		_LoadedShellInstance = _ShellSpawnPoint.GetComponentInChildren<WeaponMortarShell>();
		
		if (_LoadShellWhenSpawned && _LoadedShellInstance == null)
		{
			ReloadShell();
		}
	}

	protected override void OnDisable()
	{
		if (_ActionCentral != null)
		{
			_ActionCentral.FinishActiveActions<TurretTurnAction>(this);
			_ActionCentral.FinishInactiveActions<TurretTurnAction>(this);
		}
		
		base.OnDisable();
	}

	private void ReloadShell()
	{
		// Reloading while loaded is refused with an error, which keeps at most one shell under the
		// spawn point.
		if (_LoadedShellInstance != null)
		{
			Debug.LogError("TurretMortar: Cannot reload - already loaded!");
			return;
		}
		
		GameObject shellGameObject = (GameObject) GameObject.Instantiate(_ShellPrefab.gameObject);
		_LoadedShellInstance = shellGameObject.GetComponent<WeaponMortarShell>();
		_LoadedShellInstance.transform.parent = _ShellSpawnPoint;
		_LoadedShellInstance.transform.Reset();
	}
}
}
