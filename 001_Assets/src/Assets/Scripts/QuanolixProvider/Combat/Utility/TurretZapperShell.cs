/*
 * Runs one chain-lightning attack from a zapper turret. StartAttack stores the attack data, and
 * after a start delay HandleFirstAttackPhase hits the main soldier. HandleAdditionalAttackPhase
 * then jumps to a nearby soldier that has not been hit yet, one secondary phase at a time. When
 * the phases run out, the shell destroys itself. Each hit takes a beam visual from a static pool
 * shared by every shell, and the end of the latest beam is the point from which the next target is
 * searched.
 */
using UnityEngine;
using System.Collections.Generic;
using Quanolix.Utility;

namespace Our
{
	public class TurretZapperShell : MonoBehaviour
	{
		#region Public defines

		/// <summary>
		/// Per-attack settings for StartAttack. _MainTarget must be a Soldier or the shell destroys
		/// itself at once, and _StartDelay is the wait in seconds before the first hit.
		/// </summary>
		public class ZapperShellAttackData
		{
			public float _StartDelay;
			public float _ShockVisualDuration;
			public Transform _MuzzlePosition;
			public IDamageReceiver _MainTarget;
			public TurretZapperDataHandler.TurretZapperProperties _TurretZapperProperties;
		}

		#endregion
		
		#region Private fields

		private const string TAG = "TurretZapperShell: ";
		
		// Attack data
		ZapperShellAttackData _AttackData;
		/// <summary>
		/// Index into _SecondaryAttackPhases of the next secondary phase to run. It starts at 0 and
		/// only grows.
		/// </summary>
		int _CurrentAttackPhase;
		/// <summary>
		/// Soldiers already hit, in hit order: the main target first and the one just hit last.
		/// FindAdditionalTarget skips every listed soldier, so one shell hits a soldier at most
		/// once.
		/// </summary>
		List<Soldier> _SoldierTargets = new List<Soldier>();

		// Visuals
		[SerializeField]
		protected GameObject _AttackVisualPrefab;
		/// <summary>
		/// Pooled beam record. _From stays null when the beam starts from a fixed point rather than
		/// a followed transform.
		/// </summary>
		public class Visual
		{
			public Transform _From;
			public Transform _To;
			public TurretZapperShellVisual _Visual;
		}
		/// <summary>
		/// Latest beam of this shell; the next chained beam starts from its end. It is cleared once
		/// that beam finishes.
		/// </summary>
		protected Visual _LastVisualUsed;
		// For chaining the first and second visual
		protected Vector3 _ChainEndPosition = Vector3.zero;
		/// <summary>
		/// Pools shared by all shells: a visual sits in _UsedVisuals while its beam is shown and
		/// moves to _FreeVisuals when it finishes.
		/// </summary>
		protected static List<Visual> _FreeVisuals = null;
		protected static List<Visual> _UsedVisuals = null;
		static GameObject _TurretZapperShellsHolder = null;
		
		#endregion
		#region MonoBehaviour
		
		private void Awake()
		{
			if(_FreeVisuals == null || _UsedVisuals == null)
			{
				_FreeVisuals = new List<Visual>(1);
				_UsedVisuals = new List<Visual>();
			}

			if(_AttackVisualPrefab == null)
			{
				Debug.LogError(TAG + "AttakVisual is missing on: " + gameObject.name);
			}

			if(_TurretZapperShellsHolder == null)
			{
				_TurretZapperShellsHolder = new GameObject("zapper_shell_visuals");
				_TurretZapperShellsHolder.transform.Reset();
			}
		}
		void Start ()
		{
		}
		/// <summary>
		/// Takes the first soldier, in soldier-manager order, that is unhit, stands on a grid cell
		/// and is within gridRange cells of the cell closest to the chain end, and appends it to
		/// _SoldierTargets. With gridRange 2, a soldier 3 cells away is skipped even if it is the
		/// only candidate.
		/// </summary>
		private bool FindAdditionalTarget(int gridRange)
		{
			Grid grid = Grid.GetActiveGrid();
			foreach(Soldier soldier in GameObjectManager<Soldier, SoldierManager>.Get().AllSoldiers)
			{
				if(!_SoldierTargets.Contains(soldier) && soldier.CurrentGridCell != null)
				{
					int distance = grid.GetGridDistance(soldier.CurrentGridCell, grid.GetClosestCell(_ChainEndPosition));
					if(distance <= gridRange)
					{
						_SoldierTargets.Add(soldier);
						return true;
					}
				}
			}
			return false;
		}
		void Update ()
		{
			// Keeps _ChainEndPosition on the moving end of the latest beam, so the target search
			// uses where the last target is now.
			UpdateChainEndPosition();
		}
		
		#endregion
		#region Shell actions
		public void StartAttack(ZapperShellAttackData attackData)
		{
			_AttackData = attackData;

			Soldier mainSoldierTarget = _AttackData._MainTarget as Soldier;
			if(mainSoldierTarget == null)
			{
				DestroyShell();
				return;
			}
			_SoldierTargets.Add(mainSoldierTarget);

			// Nothing is hit until _StartDelay seconds pass. Each phase then schedules the next
			// one by name with Invoke.
			Invoke("HandleFirstAttackPhase", _AttackData._StartDelay);
		}
		private void DealDamage(Soldier targetSoldier, float damage)
		{
			if(targetSoldier == null || !targetSoldier.IsTargetable())
			{
				DestroyShell();
				return;
			}
			
			ActionCentral actionCentral = targetSoldier.ActionCentral;
			if(actionCentral != null)
			{
				var shock = actionCentral.GetActiveAction<DamageAction>();
				
				// A damage action this shell already created on the soldier is reused. Otherwise a
				// new one lasting the shock duration is started with damage deferred, and in both
				// cases DoDamage applies the hit.
				if(shock == null || shock.Creator != this)
				{
					IDamageReceiver damageReceiver = targetSoldier;
					shock = DamageAction.WeaponFire(this, damageReceiver, damage, _AttackData._ShockVisualDuration, 5, DamageAction.EDoDamage.Ignore);
					actionCentral.DoAction(shock);
				}
				
				shock.DoDamage();
			}
		}
		#endregion
		#region Attack functions
		private void HandleFirstAttackPhase()
		{
			Soldier targettedSoldier = _SoldierTargets.LastNoCheck();
			if(targettedSoldier == null || !targettedSoldier.IsTargetable())
			{
				DestroyShell();
				return;
			}
			DealDamage(targettedSoldier, _AttackData._TurretZapperProperties._Damage);
			StartVisual(_AttackData._MuzzlePosition.transform, _AttackData._MainTarget.GetActionCentral().transform, _AttackData._ShockVisualDuration);

			// The wait before secondary phase 0 is phase 0's own _PhaseDelaySeconds.
			if(ShouldDoNextAttackPhase())
			{
				Invoke("HandleAdditionalAttackPhase", _AttackData._TurretZapperProperties._SecondaryAttackPhases[_CurrentAttackPhase]._PhaseDelaySeconds);
			}
		}
		private bool ShouldDoNextAttackPhase()
		{
			if(_AttackData._TurretZapperProperties._SecondaryAttackPhases.Count > _CurrentAttackPhase)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Runs phase _CurrentAttackPhase, schedules the next call after that phase's delay, then
		/// advances the index before the Invoke fires. A phase with no target in range deals no
		/// damage but still counts. With delays 0.2 and 0.3: phase 0 runs 0.2 s after the first
		/// hit, phase 1 runs 0.2 s later, and 0.3 s after that the shell is destroyed.
		/// </summary>
		private void HandleAdditionalAttackPhase()
		{
			if(ShouldDoNextAttackPhase())
			{
				TurretZapperDataHandler.ZapperAttackPhaseData attack = _AttackData._TurretZapperProperties._SecondaryAttackPhases[_CurrentAttackPhase];
				if(FindAdditionalTarget(attack._MaxTargetCellDistance))
				{
					Soldier targettedSoldier = _SoldierTargets.LastNoCheck();
					// Secondary damage is the base damage times the phase modifier, e.g. 40 times
					// 0.5 gives 20.
					DealDamage(targettedSoldier, _AttackData._TurretZapperProperties._Damage * attack._DamageModifier);
					StartVisual(_SoldierTargets.LastNoCheck().transform , _AttackData._ShockVisualDuration);
				}
				Invoke("HandleAdditionalAttackPhase", attack._PhaseDelaySeconds);
				_CurrentAttackPhase++;
			}
			else
			{
				DestroyShell();
			}
		}
		#endregion
		#region Visual function
		private void UpdateChainEndPosition()
		{
			if(_LastVisualUsed != null)
			{
				_ChainEndPosition = _LastVisualUsed._Visual.GetEndPosition();
			}
		}
		/// <summary>
		/// The start has no offset and the end is raised by the muzzle's world height: a muzzle at
		/// y 1.5 puts the beam end 1.5 above the target's pivot.
		/// </summary>
		private void StartVisual(Transform from, Transform to, float duration)
		{
			// Get visual instance and set visual variables
			Visual visual = GetFreeVisual();
			visual._From = from;
			visual._To = to;

			Vector3 sourceOffset = new Vector3(0, _AttackData._MuzzlePosition.position.y, 0);
			// Start visualization
			visual._Visual.StartVisualization(from, to, Vector3.zero, sourceOffset, duration);

			_LastVisualUsed = visual;
			UpdateChainEndPosition();
		}
		/// <summary>
		/// Starts at the previous beam's target while that beam is current, otherwise at the stored
		/// chain end. Both ends get the muzzle-height offset.
		/// </summary>
		private void StartVisual(Transform to, float duration)
		{
			Visual visual = GetFreeVisual();
			visual._To = to;

			Vector3 sourceOffset = new Vector3(0, _AttackData._MuzzlePosition.position.y, 0);
			if(_LastVisualUsed != null && _LastVisualUsed._To != null)
			{
				visual._From = _LastVisualUsed._To;
				visual._Visual.StartVisualization(visual._From, visual._To, sourceOffset, sourceOffset, duration);
			}
			else
			{
				visual._From = null;
				visual._Visual.StartVisualization(_ChainEndPosition, visual._To, sourceOffset, sourceOffset, duration);
			}

			_LastVisualUsed = visual;
			UpdateChainEndPosition();
		}
		/// <summary>
		/// When the latest beam ends, the chain end freezes at its final position.
		/// </summary>
		private void OnVisualFinished(TurretZapperShellVisual visual)
		{
			if(visual == _LastVisualUsed._Visual)
			{
				UpdateChainEndPosition();
				_LastVisualUsed = null;
			}
		}
		public static void ClearAllVisuals()
		{
			if(_FreeVisuals == null || _UsedVisuals == null)
			{
				return;
			}
			_FreeVisuals.Clear();
			_UsedVisuals.Clear();
		}
		/// <summary>
		/// Finds the visual's record in _UsedVisuals by linear search and moves it to _FreeVisuals,
		/// where any shell can reuse it.
		/// </summary>
		public static void OnVisualAvailable(TurretZapperShellVisual visual)
		{
			if(_FreeVisuals == null || _UsedVisuals == null)
			{
				return;
			}
			int index = -1;
			for(int i = 0; i < _UsedVisuals.Count; ++i)
			{
				if(_UsedVisuals[i]._Visual == visual)
				{
					index = i;
					break;
				}
			}
			_FreeVisuals.Add(_UsedVisuals[index]);
			_UsedVisuals.RemoveAt(index);
		}
		#endregion
		#region Tools
		/// <summary>
		/// Detaching this shell's handler from every in-use visual stops pooled beams from calling
		/// into the destroyed shell. Removing a handler from a delegate that never had it changes
		/// nothing.
		/// </summary>
		private void DestroyShell()
		{
			foreach(Visual visual in _UsedVisuals)
			{
				visual._Visual._OnVisualFinished -= OnVisualFinished;
			}

			Destroy(gameObject);
		}
		/// <summary>
		/// Reuses the last freed visual, else instantiates the prefab under the shared holder.
		/// Either way the record is marked used and this shell's handler is attached.
		/// </summary>
		private Visual GetFreeVisual()
		{
			Visual ret = null;

			if(_FreeVisuals.Count > 0)
			{
				ret = _FreeVisuals[_FreeVisuals.Count - 1];
				_FreeVisuals.RemoveAt(_FreeVisuals.Count - 1);
				_UsedVisuals.Add(ret);
				
				ret._Visual._OnVisualFinished += OnVisualFinished;
				
				return ret;		
			}

			// Create a new visual and optionally cache it
			var visualGO = UnityEngine.Object.Instantiate(_AttackVisualPrefab) as GameObject;
			visualGO.transform.parent = _TurretZapperShellsHolder.transform;
			visualGO.transform.Reset();
			
			ret = new Visual();
			ret._Visual = visualGO.GetComponent<TurretZapperShellVisual>();
			ret._Visual._OnVisualFinished += OnVisualFinished;
			
			_UsedVisuals.Add(ret);
			return ret;
		}
		#endregion
	}
}
