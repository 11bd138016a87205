/*
 * Drives a cannon turret that fires in a straight line from its own grid cell, so its aiming and
 * targeting work in cell indices, not angles. Start records the cannon's cell and an aim step of
 * +X. CanSelectTarget uses these to accept only targets straight ahead that no turret or power
 * generator blocks. A found target in the Combat state queues a shoot action directly, with no
 * turn step. The animator's fire event then spawns a shell aimed at the cell at maximum range.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
public class TurretCannon : TurretBase
{
	private const string TAG = "TurretCannon: ";

	/// <summary>
	/// Cell index of the cannon and its aim step, in grid cells. IsInFrontOfCannon compares the
	/// step components with sign values, so each component must be -1, 0 or 1.
	/// </summary>
	private struct AimingData
	{
		public int _CellPosX;
		public int _CellPosY;
		public int _AimDirectionX;
		public int _AimDirectionY;
	}

	private AimingData _AimingData = new AimingData();
	
	[SerializeField]
	private Transform _MuzzleObject = null;

	[SerializeField]
	private WeaponCannonShell _ShellPrefab = null;

	[SerializeField]
	private GameObject _FireParticleEffectPrefab = null;

	protected override void Start()
	{
		_AimingData._AimDirectionX = 1;
		_AimingData._AimDirectionY = 0;
		
		GridCell gridCell = Grid.GetActiveGrid().GetClosestCell(transform.position);
		_AimingData._CellPosX = gridCell.CellIndexX;
		_AimingData._CellPosY = gridCell.CellIndexY;

		base.Start();
	}

	public override void OnAction(ActionCentral actionCentral, Action action)
	{
		if (action is TurretIdleAction)
		{
			// Leaving combat ends any shot in progress. The trigger is set only when the state
			// differs, so the animator is not sent into the state it is already in.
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
		else if (action is TurretShootAction)
		{
			// If the turret cannot shoot, the action is left unactivated. base.OnAction below
			// still runs for every action type.
			if (CanShoot())
			{
				action.Activate(this);
				_Animator.SetTrigger("TriggerShoot");
			}
		}
		else if (action is TurretNoPowerAction)
		{
			_ActionCentral.FinishActiveAction<TurretShootAction>(this);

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
	/// Walks from the cannon's cell one aim step at a time until the range is used up or the next
	/// cell would leave the grid. Example: a cannon at (2,5) aiming (1,0) with range 3, on a grid
	/// with valid X indices 0..3. One step reaches (3,5); index 4 is invalid, so the result is
	/// (3,5). A range of zero or less returns the cannon's own cell.
	/// </summary>
	public void CalculateTargetCell(out int targetCellX, out int targetCellY, int range)
	{
		UpdateAimingData();
		
		Grid grid = CombatSceneController.Get().ActiveGrid;
		
		targetCellX = _AimingData._CellPosX;
		targetCellY = _AimingData._CellPosY;
		
		int aimDirecionX = _AimingData._AimDirectionX;
		int aimDirecionY = _AimingData._AimDirectionY;
		
		while (range > 0 && grid.IsValidCellIndex(targetCellX + aimDirecionX, targetCellY + aimDirecionY))
		{
			--range;
			
			targetCellX = targetCellX + aimDirecionX;
			targetCellY = targetCellY + aimDirecionY;
		}
	}
	
	public Vector3 CalculateTargetCellPosition(int range)
	{
		int targetCellX, targetCellY;
		CalculateTargetCell(out targetCellX, out targetCellY, range);
		
		return CombatSceneController.Get().ActiveGrid.GetCell(targetCellX, targetCellY).GetWorldPos();
	}

	public override void Animator_Fire()
	{
		GameObject toFire = (GameObject) GameObject.Instantiate(_ShellPrefab.gameObject);
		toFire.transform.position = _MuzzleObject.position;
		toFire.transform.rotation = _MuzzleObject.rotation.RoundToAxises();
		//Instantiate just copies the rotation of the object being copied and does not behave well with non-regular rotation quaternions

		Vector3 targetCell = CalculateTargetCellPosition(CachedTurretProperties.MaxRange);
		// Flattening the target point to muzzle height makes the distance given to the shell
		// purely horizontal.
		targetCell.y = _MuzzleObject.transform.position.y;
		float distance = Vector3.Distance(_MuzzleObject.transform.position, targetCell);
		WeaponCannonShell fired = toFire.GetComponent<WeaponCannonShell>();
		// The shell gets CalcDamage as a delegate, so this turret computes damage from the shell
		// rather than fixing it at launch.
		fired.Fire(this, new WeaponCannonShell.CalcDamageDelegate(CalcDamage), distance);
		EffectsManager.Get().SpawnParticleEffect(_FireParticleEffectPrefab, _MuzzleObject.position, _MuzzleObject.rotation);
		AudioHandler.PlayShot();
	}

	protected override MonoBehaviour FindTarget()
	{
		TargetSelector.TargetInfo targetInfo = TargetSelector.FindTarget(this, CanSelectTarget);
		return targetInfo != null ? targetInfo._Target : null;
	}

	/// <summary>
	/// A target passes only if it is straight ahead and strictly nearer than every turret and power
	/// generator that is also straight ahead. Example: a target 4 cells ahead and a generator 4
	/// cells ahead gives 4 &gt; 4, which is false, so the target is rejected. Each loop stops at
	/// the first blocker.
	/// </summary>
	private bool CanSelectTarget(MonoBehaviour target)
	{
		UpdateAimingData();

		int targetDistanceToCannon;
		bool isInfrontOfCannon = IsInFrontOfCannon(target, out targetDistanceToCannon);

		if (isInfrontOfCannon)
		{
			List<TurretBase> allTurrets = TurretManager.Get().AllTurrets;
			for (int i = 0; isInfrontOfCannon && i < allTurrets.Count; ++i)
			{
				TurretBase turret = allTurrets[i];
				int currentDistanceToCannon;

				if (IsInFrontOfCannon(turret, out currentDistanceToCannon))
				{
					isInfrontOfCannon = currentDistanceToCannon > targetDistanceToCannon;
				}
			}
			
			List<PowerGeneratorBase> allPowerGenerators = PowerGeneratorManager.Get().AllPowerGenerators;
			for (int i = 0; isInfrontOfCannon && i < allPowerGenerators.Count; ++i)
			{
				PowerGeneratorBase powerGenerator = allPowerGenerators[i];
				int currentDistanceToCannon;

				if (IsInFrontOfCannon(powerGenerator, out currentDistanceToCannon))
				{
					isInfrontOfCannon = currentDistanceToCannon > targetDistanceToCannon;
				}
			}
		}

		return isInfrontOfCannon;
	}

	/// <summary>
	/// Distance is the sum of the cell offsets. The sign test makes each offset match the aim step,
	/// so with aim (1,0) the Y offset must be 0. Example: cannon at (2,5) and target at (6,5) give
	/// offsets (4,0), signs (1,0) match, and distance is 4. A target at (6,6) fails on its Y sign.
	/// </summary>
	private bool IsInFrontOfCannon(MonoBehaviour target, out int distance)
	{
		Grid activeGrid = CombatSceneController.Get().ActiveGrid;
		
		GridCell targetCell = activeGrid.GetClosestCell(target.transform.position);
		int distanceToCannonCellsX = targetCell.CellIndexX - _AimingData._CellPosX;
		int distanceToCannonCellsY = targetCell.CellIndexY - _AimingData._CellPosY;

		distance = distanceToCannonCellsX + distanceToCannonCellsY;

		int signX = MathUtils.Sign(distanceToCannonCellsX);
		int signY = MathUtils.Sign(distanceToCannonCellsY);

		return signX == _AimingData._AimDirectionX && signY == _AimingData._AimDirectionY;
	}

	protected override bool IsValidTarget(MonoBehaviour target)
	{
		return target != null
			&& TargetSelector.IsValidTarget(this, target, CanSelectTarget);
	}
	
	protected override void OnTargetFound(MonoBehaviour target)
	{
		if (_CurrentAnimState == AnimStateBase.Combat)
		{
			_ActionCentral.DoAction(TurretShootAction.Create(this, target));
		}
	}

	protected override void OnTargetLost()
	{
		base.OnTargetLost();
		this.ActionCentral.FinishActiveAction<TurretShootAction>(this);
	}

	/// <summary>
	/// Clears both active and queued shoot actions owned by this turret before the base disable
	/// runs.
	/// </summary>
	protected override void OnDisable()
	{
		if (_ActionCentral != null)
		{
			_ActionCentral.FinishActiveActions<TurretShootAction>(this);
			_ActionCentral.FinishInactiveActions<TurretShootAction>(this);
		}
		
		base.OnDisable();
	}

	private void UpdateAimingData(bool force)
	{
	}

	private void UpdateAimingData()
	{
		UpdateAimingData(false);
	}

	private float CalcDamage(Our.WeaponCannonShell shell)
	{
		return GetDamageOverDistance(shell);
	}
}
}
