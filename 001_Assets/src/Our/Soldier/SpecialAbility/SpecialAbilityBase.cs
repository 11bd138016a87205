/*
 * Defines the shared settings and checks for special abilities stored as ScriptableObject assets.
 * Targeting flags are serialized on the asset, while cost, cooldown and range come from the
 * soldier's current ability data that Initialize copies in, so those getters need Initialize to
 * run first. Subclasses must implement ExecuteSpecialAblity and may override the empty start, stop
 * and internal execution hooks.
 */
using UnityEngine;

namespace Our
{
	public abstract class SpecialAbilityBase : ScriptableObject
	{
		private const string TAG = "SpecialAbilityBase: ";

		[SerializeField]
		protected Team _TargetTeam = Team.Enemy;
		[SerializeField]
		protected bool _TargetSelf = false;
		[SerializeField]
		protected bool _TargetSoldier = true;
		[SerializeField]
		protected bool _TargetCover = false;
		[SerializeField]
		protected bool _TargetTurret = false;
		[SerializeField]
		protected bool _TargetPowerSupply = false;
		
		public int CPCost
		{
			get => SpecialAbilityDataBase._CommandPointsCost;
		}

		public float Cooldown
		{
			get => SpecialAbilityDataBase._Cooldown;
		}

		public int MaxRangeX
		{
			get => SpecialAbilityDataBase._Range;
		}
		
		public int MaxRangeY
		{
			get => SpecialAbilityDataBase._Range;
		}

		public Team TargetTeam
		{
			get => _TargetTeam;
		}

		public bool TargetSelf
		{
			get => _TargetSelf;
		}

		public bool TargetSoldier
		{
			get => _TargetSoldier;
		}

		public bool TargetCover
		{
			get => _TargetCover;
		}
		
		public bool TargetTurret
		{
			get => _TargetTurret;
		}
		
		public bool TargetPowerSupply
		{
			get => _TargetPowerSupply;
		}

		/// <summary>
		/// Set only in Initialize; it is null until then.
		/// </summary>
		public SoldierDataHandlerBase.SpecialAbilityDataBase SpecialAbilityDataBase { get; private set; }

		public virtual string AnimationTrigger
		{
			get => "TriggerAbility";
		}

		public virtual void Initialize(SoldierSpecialAbilityHandler specialAbilityHandler)
		{
			SpecialAbilityDataBase = specialAbilityHandler.Soldier.SoldierDataHandler.CurrentSpecialAbilityData;
		}

		public abstract bool ExecuteSpecialAblity(SoldierSpecialAbilityHandler owner);
		public virtual void StartSpecialAbility(SoldierSpecialAbilityHandler owner) { }
		public virtual void StopSpecialAbility(SoldierSpecialAbilityHandler owner) { }
		public virtual void ExecuteSpecialAblityInternal(SoldierSpecialAbilityHandler owner) { }
		
		public bool IsInRange(GridCell abilityCenterCell, GridCell targetGridCell)
		{
			// A target is in range when the grid distance does not exceed the range: with range 3,
			// distance 3 passes and distance 4 fails.
			int gridDistance = Grid.GetActiveGrid().GetGridDistance(abilityCenterCell, targetGridCell);
			if (gridDistance <= MaxRangeX || gridDistance <= MaxRangeY)
				return true;
			else
				return false;
		}

		public virtual bool IsTargetValid(ISpecialAbilityTarget target, Soldier instigator)
		{
			// The object casts make this a reference check, so the ability's own soldier is
			// rejected unless TargetSelf is set.
			if (!TargetSelf && (object)instigator == (object)target)
				return false;

			// Every other rule is left to the target itself.
			return target.CanBeTargetedBy(this);
		}
	}
}
