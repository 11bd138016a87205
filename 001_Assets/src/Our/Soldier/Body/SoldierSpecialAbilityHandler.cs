/*
 * Runs one soldier's special ability from target selection through execution and cooldown. Awake
 * clones the serialized ability asset, so each soldier works on its own copy, and initializes that
 * copy with this handler. ActivateTargetSelection toggles this handler as the scene controller's
 * active ability, and UseSpecialAbility checks the target through CanTarget, triggers the brain
 * impulse and spends command points. OnSoldierSpecialAbilityAction records the running action and
 * starts the ability. Animation events then execute it, and the first successful execution starts
 * the cooldown. Update finishes the action when it times out, stops the ability once the action is
 * finished, and counts the cooldown down.
 */
using UnityEngine;
using System.Collections.Generic;
using Quanolix.Utility;

namespace Our
{
	[RequireComponent(typeof(SoldierBody))]
	public class SoldierSpecialAbilityHandler : MonoBehaviour
	{
		public delegate void OnSpecialAbilityEnabledDelegate( SoldierSpecialAbilityHandler ability, bool enabled );
		/// <summary>
		/// Per-instance event raised with true from OnEnable and with false from OnDisable; the
		/// empty delegate avoids a null check.
		/// </summary>
		public OnSpecialAbilityEnabledDelegate _OnSpecialAbilityEnabled = delegate {};
		
		public delegate void OnSpecialAbilityActivatedDelegate( SoldierSpecialAbilityHandler ability );
		public static OnSpecialAbilityActivatedDelegate _OnSpecialAbilityActivated = delegate {};

		[SerializeField]
		protected SpecialAbilityBase _SpecialAbility;
		
		protected const string TAG = "SoldierSpecialAbilityHandler: ";
		
		private int _TriggerCount;
		private bool _TriggerOnlyOnce;
		
		public SpecialAbilityBase SpecialAbility
		{
			get { return _SpecialAbility; }
		}
		
		private CombatSceneController _CombatSceneController;
		
		public SoldierSpecialAbilityAction CurrentSpecialAbilityAction { get; private set; }
		public float CurrentCooldown { get; private set; }
		
		private float _Duration;
		private float _ExecutionTime;
		
		public Soldier Soldier { get; private set; }
		
		public SoldierBody SoldierBody
		{
			get
			{
				return Soldier.Body;
			}
		}

		/// <summary>
		/// A disabled handler is never ready. Otherwise every condition must hold: no cooldown, no
		/// running action here or in the brain, an interactable soldier, and enough command points.
		/// </summary>
		public bool IsReady()
		{
			if (!enabled)
				return false;
			
			bool isReady = CurrentCooldown <= 0.0f && CurrentSpecialAbilityAction == null
				&& Soldier.IsInteractable()
				&& Soldier.Body.Brain.SpecialAbilityAction == null
				&& SpecialAbility.CPCost <= _CombatSceneController.CurrentCommandPoints;
			return isReady;
		}		
		
		public GridCell GetCurrentCell()
		{
			return Soldier.CurrentGridCell;
		}

		/// <summary>
		/// The checks run from cheapest to most specific: interactable, has a cell, in range, then
		/// the ability's own target rules.
		/// </summary>
		public bool CanTarget(ISpecialAbilityTarget target)
		{
			if (!Soldier.IsInteractable())
				return false;
				
			GridCell currentCell = GetCurrentCell();
			
			if (currentCell == null)
				return false;
				
			// Range is measured to the target's closest cell, so targets that span several cells
			// count from their nearest one.
			bool isInRange = SpecialAbility.IsInRange(currentCell, target.FindClosestCell());
			if (!isInRange)
				return false; 
			
			return SpecialAbility.IsTargetValid(target, Soldier);
		}
		
		public List< MonoBehaviour > FindAllValidTargets()
		{
			// Keeps only grid occupiers that implement ISpecialAbilityTarget and pass CanTarget.
			return _CombatSceneController.ActiveGrid.GetOccupiers( ( targetBehaviour, cell ) =>
			{
				ISpecialAbilityTarget targetAbilityTarget = targetBehaviour as ISpecialAbilityTarget;
				return targetAbilityTarget != null && CanTarget(targetAbilityTarget);
			});
		}
		
		public void ActivateTargetSelection()
		{
			if (IsReady())
			{
				// A second call on the handler that is already active deselects it, so the method
				// acts as a toggle.
				if (_CombatSceneController.ActiveSpecialAbility != this)
				{
					_CombatSceneController.ActiveSpecialAbility = this;
				}
				else
				{
					ResetAbilitySelection();
				}
			}
		}
		
		/// <summary>
		/// Static, so the selection can be cleared without a handler instance.
		/// </summary>
		public static void CancelTargetSelectionForced()
		{
			ResetAbilitySelection();
		}
		
		public void CancelTargetSelection()
		{
			if (_CombatSceneController.ActiveSpecialAbility == this)
				ResetAbilitySelection();
		}

		public void UseSpecialAbility(ISpecialAbilityTarget target)
		{
			// Requests made while the body is moving are dropped before anything is logged or
			// reset.
			if (SoldierBody.IsMoving())
				return;
			
			Log.PrintAndLog(TAG + Soldier.SoldierType + " used an ability " + SpecialAbility.name + "; target: " + target.transform.gameObject.name, "Combat");

			if (_CombatSceneController.ActiveSpecialAbility == this)
				ResetAbilitySelection();
			
			// Command points are spent here, but the cooldown is only set in
			// AnimEventSpecialAbility, on the first successful trigger.
			if (CanTarget(target))
			{
				SoldierBody.Brain.Impulses.DoSpecialAbility(target);
				_CombatSceneController.DecreaseCommandPoints(SpecialAbility.CPCost);
				GameplayEventLogger.Get().SendSoldierAbilityUsed(Soldier.SoldierDataHandler.GameDataTypeID);
			}
		}
		
		public void SetDuration(float duration)
		{
			_Duration = duration;
		}
		
		public void SetTriggerOnlyOnce(bool triggerOnlyOnce)
		{
			_TriggerOnlyOnce = triggerOnlyOnce;
		}
		
		public void OnSoldierSpecialAbilityAction(SoldierSpecialAbilityAction action)
		{
			CurrentSpecialAbilityAction = action;
			_TriggerCount = 0;
			// Trigger-once is cleared for every new action, so SetTriggerOnlyOnce only takes
			// effect if it is called after this point, for example from StartSpecialAbility.
			_TriggerOnlyOnce = false;
			_ExecutionTime = _Duration = 0.0f;
			
			_OnSpecialAbilityActivated(this);

			// Called after the state reset, so StartSpecialAbility already sees the new
			// CurrentSpecialAbilityAction.
			SpecialAbility.StartSpecialAbility(this);
		}
		
		protected void Awake()
		{
			Soldier = GetComponent<Soldier>();
			
			_CombatSceneController = CombatSceneController.Get();
			// Instantiate copies the ScriptableObject, so Initialize and any later state changes
			// stay on this soldier's copy and leave the shared asset unchanged.
			_SpecialAbility = Instantiate(_SpecialAbility);
			_SpecialAbility.Initialize(this);
		}
		
		private void OnEnable()
		{
			// Enabling the handler always resets the cooldown.
			CurrentCooldown = 0.0f;
		
			_OnSpecialAbilityEnabled(this, true);
		}
		
		private void OnDisable()
		{
			// The disable event is skipped while the app shuts down.
			if (!App.IsShuttingDown)
			{
				_OnSpecialAbilityEnabled(this, false);
			}
		}
		
		protected void Update()
		{
			if (!Soldier.IsInteractable())
			{
				CancelTargetSelection();
			}
			
			if (CurrentSpecialAbilityAction != null)
			{
				if (_Duration > 0.0f && _ExecutionTime > _Duration)
					CurrentSpecialAbilityAction.Finish(this);
				
				if (CurrentSpecialAbilityAction.Finished)
				{
					CancelInvoke("ExecuteSpecialAblityInternal");
					// StopSpecialAbility runs before the action is cleared, so the ability can
					// still read it.
					SpecialAbility.StopSpecialAbility(this);
					CurrentSpecialAbilityAction = null;
				}
			}
			
			if (CurrentCooldown > 0.0f)
			{
				EffectOverTimeCooldownReduced cooldownReductionAction = GetComponent<ActionCentral>().GetActiveAction<EffectOverTimeCooldownReduced>();
				if (cooldownReductionAction != null)
				{
					CurrentCooldown -= Time.deltaTime / cooldownReductionAction.CooldownMultiplier;
				}		
				else
				{
					CurrentCooldown -= Time.deltaTime;
				}
				
				if (!DebugManager.Get().CooldownsEnabled)
				{
					CurrentCooldown = 0.0f;
				}
				
				// Clamps any overshoot: 0.2 seconds left and a 0.3 second frame would give -0.1,
				// which becomes 0.
				if (CurrentCooldown <= 0.0f)
				{
					CurrentCooldown = 0.0f;
				}
			}
			
			_ExecutionTime += Time.deltaTime;
		}
		
		/// <summary>
		/// Called by name through Invoke, which is why Update cancels it by this string. It plays
		/// the ability sound and then passes control to the ability.
		/// </summary>
		protected void ExecuteSpecialAblityInternal()
		{
			Soldier.AudioHandler.PlaySpecialAbility();
			
			SpecialAbility.ExecuteSpecialAblityInternal(this);
		}

		private static void ResetAbilitySelection()
		{
			// Static, so it fetches the controller itself instead of using the cached field.
			CombatSceneController.Get().ActiveSpecialAbility = null;

			foreach (Soldier soldier in SoldierManager.Get().AllSoldiers)
			{
				soldier.ResetSpecialAbilitySelection();
			}
			
			foreach (TurretBase turret in TurretManager.Get().AllTurrets)
			{
				turret.ResetSpecialAbilitySelection();
			}

			foreach (PowerGeneratorBase generator in PowerGeneratorManager.Get().AllPowerGenerators)
			{
				generator.ResetSpecialAbilitySelection();
			}

			foreach (Cover cover in CoverManager.Get().AllCovers)
			{
				cover.ResetSpecialAbilitySelection();
			}
		}

		private void AnimEventSpecialAbility(AnimationEvent animEvent)
		{
			// Animation events that arrive with no running action, or after it finished, are
			// ignored.
			if (CurrentSpecialAbilityAction == null || CurrentSpecialAbilityAction.Finished)
				return;
			
			bool executed = false;
			// In trigger-once mode only the first successful execution passes. _TriggerCount only
			// counts executions that returned true.
			if (!_TriggerOnlyOnce || (_TriggerOnlyOnce && _TriggerCount == 0))
				executed = SpecialAbility.ExecuteSpecialAblity(this);
			
			if (executed)
			{
				_TriggerCount++;
				
				// The cooldown starts at the first successful hit; later hits in the same action,
				// such as the rest of a three-shot burst, do not restart it.
				if (_TriggerCount == 1)
					CurrentCooldown = SpecialAbility.Cooldown;
			}
		}
	}
}
