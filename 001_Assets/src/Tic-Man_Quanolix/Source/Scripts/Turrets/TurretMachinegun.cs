/*
 * Controls a rotating machine-gun turret that must face its target before firing. A target found
 * in the Combat state queues a turn action. The turn rotates the rotation root only in Combat or
 * Shoot, and once facing it calls OnRotatedToTarget. That method queues a shoot action if none is
 * active and CanShoot allows it. The shoot animation's fire event runs OnShootActionShoot against
 * that action's target, and the action's finish callback stops the muzzle effect.
 */
using UnityEngine;

namespace Our
{
public class TurretMachinegun : TurretBase, TurretTurnAction.ITurnActionInstigator
{
	protected const float _ShootingDuration = 2.0f;

	[SerializeField]
	protected GameObject _RotationRoot = null;

	[SerializeField]
	protected float _RotationSpeed = 180.0f;

	[SerializeField]
	protected GameObject _MuzzleEffect = null;

	[SerializeField]
	protected GameObject _MuzzleObject = null;

	[SerializeField]
	protected float _MinShootingInterval = 3.75f;

	[SerializeField]
	protected float _MaxShootingInterval = 4.25f;

	[SerializeField]
	protected EffectsManager.TrailEffectProperties _TrailEffect = null;

	protected float _ShootingInterval = 0.0f;

	/// <summary>
	/// Spawned on the first shot and set not to be destroyed, then replayed with ForcePlay on later
	/// shots instead of being respawned.
	/// </summary>
	protected ParticleEffect _MuzzleEffectInstance = null;

	float TurretTurnAction.ITurnActionInstigator.RotationSpeed
	{
		get { return _RotationSpeed; }
	}

	void TurretTurnAction.ITurnActionInstigator.RotateToTarget(MonoBehaviour target)
	{
		if (_CurrentAnimState == AnimStateBase.Combat || _CurrentAnimState == AnimStateBase.Shoot)
		{
			if (_RotationRoot != null)
			{
				TurretTurnAction.RotateToTarget(this, _RotationRoot, target);
			}
		}
	}

	void TurretTurnAction.ITurnActionInstigator.OnRotatedToTarget(MonoBehaviour target)
	{
		if (_ActionCentral.GetActiveAction<TurretShootAction>() == null
			&& CanShoot())
		{
			// Passing OnShootActionFinished lets the muzzle effect be stopped when this shoot
			// action ends.
			_ActionCentral.DoAction(TurretShootAction.Create(this, target, OnShootActionFinished));
		}
	}

	public TurretMachinegunDataHandler.TurretMachinegunProperties CachedTurretMachinegunProperties
	{
		// The as cast yields null when the cached properties are not machine-gun properties.
		get { return _CachedTurretProperties as TurretMachinegunDataHandler.TurretMachinegunProperties; }
	}

	protected override void OnDisable()
	{
		if (_ActionCentral != null)
		{
			// Clears both active and queued turn actions owned by this turret before the base
			// disable runs.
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
			_ActionCentral.FinishActiveAction<TurretShootAction>(this);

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

	protected void PlayShootEffect()
	{
		// Returns early without an active shoot action, because the trail needs that action's
		// target.
		TurretShootAction shootAction = _ActionCentral.GetActiveAction<TurretShootAction>();
		
		if (shootAction == null)
		{
			return;
		}
		
		if (_MuzzleEffect != null)
		{
			if (_MuzzleEffectInstance == null)
			{
				_MuzzleEffectInstance = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(_MuzzleEffect, _MuzzleObject);
				_MuzzleEffectInstance.SetDontDestroyMode();
			}
			
			_MuzzleEffectInstance.ForcePlay();
		}
		
		if (_TrailEffect != null)
		{
			Vector3 trailStartPosition = _MuzzleObject.transform.position;
			// The trail ends one unit above the target's position rather than at its base.
			Vector3 trailEndPosition = shootAction.Target.transform.position + new Vector3(0.0f, 1.0f, 0.0f);
			EffectsManager.Get().SpawnTrailEffect(trailStartPosition, trailEndPosition, _TrailEffect);
		}
		
		if (_AudioHandler != null)
		{
			_AudioHandler.PlayShot();
		}
	}

	public override void Animator_Fire()
	{
		TurretShootAction shootAction = ActionCentral.GetActiveAction<TurretShootAction>();
		
		if (shootAction != null)
		{
			OnShootActionShoot(shootAction);
		}
	}

	protected override void OnEnteredCombatIdle()
	{
		// Returning to combat idle ends the current shoot action.
		ActionCentral.FinishActiveAction<TurretShootAction>(this);
	}

	protected override void OnTargetFound(MonoBehaviour target)
	{
		if (_CurrentAnimState == AnimStateBase.Combat)
		{
			_ActionCentral.DoAction(TurretTurnAction.Create(this, target));
		}
	}

	protected override void OnTargetLost()
	{
		base.OnTargetLost();
		this.ActionCentral.FinishActiveAction<TurretTurnAction>(this);
	}

	private void OnShootActionShoot(TurretShootAction action)
	{
		PlayShootEffect();

		// The slow is applied before the damage-receiver check. A target with an ActionCentral but
		// no IDamageReceiver is therefore slowed but takes no damage.
		ActionCentral actionCentral = action.Target.GetComponent<ActionCentral>();
		
		if (actionCentral != null)
		{
			actionCentral.DoAction(SoldierOverrideMovementSpeedAction.Create(this, actionCentral, 0.25f, CachedTurretMachinegunProperties._TargetSpeedModificator, SoldierOverrideMovementSpeedAction.MovementOverrideType.Default));
			DamageAction damageAction = actionCentral.GetActiveAction<DamageAction>();
			
			// An active damage action created by this turret is reused, with DoDamage called on it
			// again, instead of queuing another one. A new action is created with
			// EDoDamage.Ignore, and damage is then applied explicitly by the DoDamage call below.
			if (damageAction == null || damageAction.Creator != this)
			{
				IDamageReceiver damageReceiver = action.Target as IDamageReceiver;
				
				if (damageReceiver == null)
				{
					return;
				}
				
				damageAction = DamageAction.WeaponFire(this, damageReceiver, action, GetDamageOverDistance(action.Target), DamageAction.EDoDamage.Ignore);
				actionCentral.DoAction(damageAction);
			}
			
			damageAction.DoDamage();
		}
	}

	private void OnShootActionFinished(TurretShootAction action)
	{
		if (_MuzzleEffectInstance != null)
		{
			_MuzzleEffectInstance.ForceStop();
		}
	}
}
}
