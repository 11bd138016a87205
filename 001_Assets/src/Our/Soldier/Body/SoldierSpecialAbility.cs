/*
 * Tracks a soldier's selectable special ability: which entry of a serialized ability list is
 * active, its cooldown, the command-point check that gates it, and the action currently running.
 * Start registers a debug-menu slider that reads and writes the chosen index, so the index can
 * change at runtime. UseSpecialAbility checks a target, passes it to the brain's impulses, starts
 * the cooldown and spends command points. OnSoldierSpecialAbilityAction stores the running action,
 * resets the per-action timers and raises the static activation event. Update then finishes and
 * clears that action, counts the cooldown down and advances the passive tick timer every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Quanolix.Utility;

namespace Our
{
	[RequireComponent(typeof(SoldierBody))]
	public class SoldierSpecialAbility : MonoBehaviour
	{
		public delegate void OnSpecialAbilityActivatedDelegate( SoldierSpecialAbility ability );
		/// <summary>
		/// Static, so one event serves every instance; the empty delegate lets it be invoked
		/// without a null check when nobody has subscribed.
		/// </summary>
		public static OnSpecialAbilityActivatedDelegate _OnSpecialAbilityActivated = delegate {};

		protected CombatSceneController _CombatSceneController;

		protected SoldierSpecialAbilityAction _Action;
	
		protected const string TAG = "SoldierSpecialAbility: ";
		
		public SoldierSpecialAbilityAction Action
		{
			get { return _Action; }
		}

		[SerializeField]
		protected float _PassiveTickPeriod = 1.0f;

		[SerializeField]
		protected List< SpecialAbilityBase > _SpecialAbilityList;
		
		/// <summary>
		/// Index into _SpecialAbilityList; SpecialAbility does no bounds check, so it must stay
		/// within 0 to Count - 1, which is the range the debug slider offers.
		/// </summary>
		[SerializeField]
		protected int _ChosenAbilityIndex;

		public int ChosenAbilityIndex
		{
			get { return _ChosenAbilityIndex; }
		}

		[SerializeField]
		protected List< SpecialAbilityPassiveBase > _SpecialAbilityPassiveList;

		public List< SpecialAbilityPassiveBase > SpecialAbilityPassiveList
		{ 
			get { return _SpecialAbilityPassiveList;}
		}
		
		/// <summary>
		/// With an empty list, which Awake only logs, any read of this property throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public SpecialAbilityBase SpecialAbility
		{
			get { return _SpecialAbilityList[_ChosenAbilityIndex]; }
		}
		
		/// <summary>
		/// Counts down to the next passive tick and is reloaded from _PassiveTickPeriod when it
		/// reaches zero.
		/// </summary>
		protected float _PassiveTimeToTick;
		
		/// <summary>
		/// The soldier that this ability belongs to
		/// </summary>
		protected Soldier _Soldier;

		public Soldier Soldier
		{
			get{ return _Soldier; }
		}

		protected SoldierBody _Body;
		
		public SoldierBody Body
		{
			get{ return _Body; }
		}
		
		protected int _TriggerCount;
		protected bool _TriggerOnlyOnce;
		
		public bool TriggerOnlyOnce
		{
			get { return _TriggerOnlyOnce; }
			set { _TriggerOnlyOnce = value; }
		}


		private bool _IsInActiveRange;
		
		public bool IsInActiveRange
		{
			get { return _IsInActiveRange; }
			set { _IsInActiveRange = value; }
		}
		
		protected float _CurrentCooldown;
		
		public float CurrentCooldown
		{
			get { return _CurrentCooldown; }
		}
		
		public bool IsReady
		{
			// Both conditions must hold: with a cost of 3 and 2 command points left, a finished
			// cooldown still gives false. It reads _CombatSceneController, which is only set in
			// Start.
			get { return _CurrentCooldown <= 0.0f && SpecialAbility.CPCost <= _CombatSceneController.CurrentCommandPoints; }
		}

		protected virtual void Awake()
		{
			_Soldier = GetComponent< Soldier >();
			_Body = GetComponent< SoldierBody>();	
				
			// The list is null when nothing was serialized; replacing it lets the Count check
			// below run.
			if (_SpecialAbilityList == null)
				_SpecialAbilityList = new List< SpecialAbilityBase >();
			
			if ( _SpecialAbilityList.Count == 0)
				Debug.LogError("SoldierSpecialAbility: Missing SpecialAbility.");
			
			for (int i = 0; i < SpecialAbilityPassiveList.Count; i++)
			{
			}
		}

		private float _Duration;
		private float _ExecutionTime;
		
		protected static int _DebugMenuCounter = 0;
		
		public virtual void Start()
		{
			// The controller is fetched here rather than in Awake, so IsReady and the selection
			// methods must not run before Start.
			_CombatSceneController = CombatSceneController.Get();
			
			DebugMenu debugMenu = DebugMenu.Get();
			string groupName = "Ability";
			
			if (Soldier.Team == Team.Friendly)
				groupName = "FriendlyAbility";
			else if (Soldier.Team == Team.Enemy)
				groupName = "EnemyAbility";
				
			// If the team group does not exist, it is created under a "Gameplay" group, which is
			// itself created when missing.
			DebugMenuGroup abilityGroup = debugMenu.FindGroup(groupName);
			if (abilityGroup == null)
			{
				abilityGroup = debugMenu.FindGroup("Gameplay");
				if (abilityGroup == null)
					abilityGroup = debugMenu.AddGroup("Gameplay");
				
				abilityGroup = abilityGroup.AddGroup(groupName);
			}
			
			// The shared static counter makes each label unique: the second instance set up gets
			// its soldier type followed by "2". The slider range 0 to Count - 1 matches the list
			// indices.
			debugMenu.AddSlider(abilityGroup, Soldier.SoldierType + (++_DebugMenuCounter).ToString(), 0.0f, _SpecialAbilityList.Count - 1, GetAbilityIndex, SetAbilityIndex);
		}
		
		void Update()
		{
			if (!Soldier.IsInteractable())
			{
				CancelTargetSelection();
			}
			
			// A _Duration of zero means no time limit; otherwise the action is finished once the
			// execution time exceeds it.
			if (_Action != null && _Duration > 0.0f && _ExecutionTime > _Duration)
				_Action.Finish(this);
			
			if (_Action != null && _Action.Finished)
			{
				// Any pending invoke is cancelled before the action is dropped, so no delayed
				// execution runs after the action ends.
				CancelInvoke("ExecuteSpecialAblityInternal");
				_Action = null;
			}
			
			if (_CurrentCooldown > 0.0f)
			{
				EffectOverTimeCooldownReduced cooldownReductionAction = GetComponent<ActionCentral>().GetActiveAction<EffectOverTimeCooldownReduced>();
				if (cooldownReductionAction != null)
				{
					// The multiplier divides the frame time: with a multiplier of 0.5, a 1 second
					// frame removes 2 seconds of cooldown.
					_CurrentCooldown -= Time.deltaTime / cooldownReductionAction.CooldownMultiplier;
				}		
				else
				{
					_CurrentCooldown -= Time.deltaTime;
				}
			}
			
			// With cooldowns disabled in the debug manager, the cooldown is forced to zero every
			// frame.
			if (!DebugManager.Get().CooldownsEnabled)
			{
				_CurrentCooldown = 0.0f;
			}
			
			_ExecutionTime += Time.deltaTime;
			
			UpdatePassives();
		}

		private void UpdatePassives()
		{
			// Reaching zero reloads the period; with a period of 1, the timer is reloaded about
			// once per second.
			if (_PassiveTimeToTick <= 0.0f)
			{
				_PassiveTimeToTick = _PassiveTickPeriod;
			}
			else
				_PassiveTimeToTick -= Time.deltaTime;
		}

		/// <summary>
		/// Returns the first passive whose runtime type is T, or null when none matches.
		/// </summary>
		public SpecialAbilityPassiveBase GetPassive<T>()
		{
			for (int i = 0; i < SpecialAbilityPassiveList.Count; i++)
			{
				if (SpecialAbilityPassiveList[i] is T)
					return SpecialAbilityPassiveList[i];
			}
			
			return null;
		}
		
		public void CancelTargetSelection()
		{
			// The cast makes this a reference comparison against the controller's active ability.
			if (_CombatSceneController.ActiveSpecialAbility == (MonoBehaviour)this)
				ResetAbilitySelection();
		}
		
		public void ActivateTargetSelection()
		{
			if (IsReady)
			{
				if (_CombatSceneController.ActiveSpecialAbility == (MonoBehaviour)this)
				{
					ResetAbilitySelection();
				}
			}
		}

		public void UseSpecialAbility(ISpecialAbilityTarget target)
		{
			Log.PrintAndLog(TAG + Soldier.SoldierType + " used an ability " + SpecialAbility.name + "; target: " + target.transform.gameObject.name, "Combat");
			
			// The selection is cleared before the target is checked, so it is also cleared when
			// the target turns out to be invalid.
			if (_CombatSceneController.ActiveSpecialAbility == (MonoBehaviour)this)
				ResetAbilitySelection();
			
			if (SpecialAbility.IsTargetValid(target, Soldier))
			{
				_Body.Brain.Impulses.DoSpecialAbility(target);

				// Cooldown and command points are only charged when the target is valid.
				_CurrentCooldown = SpecialAbility.Cooldown;
				_CombatSceneController.DecreaseCommandPoints(SpecialAbility.CPCost);
			}
		}
		
		public bool IsCoverValidTarget(Cover cover)
		{
			bool isValid = cover != null && !cover.IsDestroyed();
			
			if (isValid && SpecialAbility.TargetTeam != Team.None)
			{
				List< Soldier > soldiersInCover = cover.GetSoldiers(SpecialAbility.TargetTeam);
				isValid &= soldiersInCover.Count > 0;
			}
			
			return isValid;
		}

		/// <summary>
		/// Clears the global active ability, then the selection state on every soldier, turret,
		/// power generator and cover the managers list.
		/// </summary>
		private void ResetAbilitySelection()
		{
			_CombatSceneController.ActiveSpecialAbility = null;

			foreach (Soldier soldier in SoldierManager.Get().AllSoldiers)
			{
				soldier.ResetSpecialAbilitySelection();
			}
			
			foreach (TurretBase turret in TurretManager.Get())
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
		
		public void OnSoldierSpecialAbilityAction(SoldierSpecialAbilityAction action)
		{
			_Action = action;
			_TriggerCount = 0;
			// A zero duration turns off the time limit in Update until SetDuration sets a new one.
			_ExecutionTime = _Duration = 0.0f;
			
			_OnSpecialAbilityActivated(this);
		}
		
		private void AnimEventSpecialAbility(AnimationEvent animEvent)
		{
			_TriggerCount++;
			
			if (_TriggerOnlyOnce && _TriggerOnlyOnce && _TriggerCount == 1)
			{
			}
		}
		
		protected void ExecuteSpecialAblityInternal()
		{
		}
		
		public void SetDuration(float duration)
		{
			_Duration = duration;
		}
		
		private void SetAbilityIndex(float index)
		{
			// The slider gives a float, which is rounded to the nearest index: 1.6 selects entry
			// 2.
			_ChosenAbilityIndex = Mathf.RoundToInt(index);
		}
		
		private float GetAbilityIndex()
		{
			return _ChosenAbilityIndex;
		}
	}
}
