/*
 * Holds one skill's unlock level, cost and activation state, and carries out activation through a
 * purchase. When switching away from an active paired skill, activation also runs a saved
 * countdown timer. SkillTree calls Initialize with the parent data, the paired skill and a save
 * key; this loads the activated flag and the timer. ActivateSkill pays through
 * GamePurchaseManager, and its callback ExecuteActivateSkill either starts the timer or finishes
 * straight away. FinishActivating deactivates the pair, saves the flag, and notifies this skill's
 * listeners, the pair's listeners and the tree.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// One skill of a skill tree. Skills come in pairs (A and B) on a level; only one of a pair is active.
	/// The first skill of a pair is activated at once, switching to the other skill of the pair takes
	/// _TimeToActivate seconds (at once with elite status). Activating costs soft currency.
	/// </summary>
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class SkillDataHandlerBase
	{
		private const string TAG = "SkillDataHandlerBase: ";

		public delegate void OnSkillActivtedDelegate(SkillDataHandlerBase skillData);
		public delegate void OnSkillDeactivatedDelegate(SkillDataHandlerBase skillData);
		public delegate void OnSkillStartedActivatingDelegate(SkillDataHandlerBase skillData);

		[SerializeField]
		[JsonProperty]
		[Tooltip("Level of the soldier/cover on which the skill pair unlocks.")]
		public int _MinLevelToUnlock = 1;

		[SerializeField]
		[JsonProperty]
		public string _SkillNameLocKey = string.Empty;

		[SerializeField]
		[JsonProperty]
		public string _SkillDescriptionLocKey = string.Empty;

		[SerializeField]
		public Sprite _SkillIcon;

		[SerializeField]
		[JsonProperty]
		[Tooltip("Seconds it takes to switch to this skill from its paired skill.")]
		public int _TimeToActivate;

		[SerializeField]
		[JsonProperty]
		public BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration _ActivateCostConfig = new BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration();

		public OnSkillActivtedDelegate _OnSkillActivated;
		public OnSkillDeactivatedDelegate _OnPairedSkillActivated;
		public OnSkillStartedActivatingDelegate _OnSkillStartedActivating;
		public OnSkillStartedActivatingDelegate _OnPairedSkillStaredActivating;

		private GameDataTimer _ActivatingTimer = new GameDataTimer();
		private string _SaveKey;

		public IGameDataWithSkillTree ParentGameData { get; private set; }
		public SkillDataHandlerBase PairedSkill { get; private set; }
		public bool IsActivated { get; private set; }
		public GameDataTimer ActivatingTimer { get { return _ActivatingTimer; } }

		/// <summary>Adds what this skill changes to the modifiers (soldier, cover or special ability modifiers); false if it changes nothing of that kind.</summary>
		public abstract bool CombinePropertyModifiers(object propertiesModifiers);

		public void Initialize(IGameDataWithSkillTree parentGameData, SkillDataHandlerBase pairedSkill, string saveKey)
		{
			ParentGameData = parentGameData;
			PairedSkill = pairedSkill;
			_SaveKey = saveKey;

			// The flag is stored as 1 or 0 under the save key; a missing key reads as 0, meaning
			// not activated.
			IsActivated = GameSaveController.Get().GetInt(_SaveKey, 0) == 1;
			// Clearing the handler before re-adding it means a repeated Initialize (on every
			// rebuild of the tree) leaves exactly one subscription.
			_ActivatingTimer._OnReachZero = null;
			_ActivatingTimer.Load(GameSaveController.Get(), _SaveKey + "/Timer");
			_ActivatingTimer._OnReachZero += OnActivatingTimerReachedZero;
		}

		public bool IsLocked()
		{
			// An uninitialized skill counts as locked. Example: with _MinLevelToUnlock 3 and a
			// parent at level 2, the skill is locked.
			return ParentGameData == null || ParentGameData.CurrentLevel < _MinLevelToUnlock;
		}

		public bool IsPairedSkillActivated()
		{
			return PairedSkill != null && PairedSkill.IsActivated;
		}

		public bool IsActivatingInProgress()
		{
			// A running timer on either skill of the pair blocks both skills, so only one switch
			// can be in progress per pair.
			return _ActivatingTimer.IsTimerRunning() || (PairedSkill != null && PairedSkill._ActivatingTimer.IsTimerRunning());
		}

		public bool CanActivateSkill()
		{
			// ActivateSkill repeats the state checks but not this currency check.
			return !IsLocked() && !IsActivated && !IsActivatingInProgress()
				&& _ActivateCostConfig._SoftCurrencyCost.IsLessOrEqual(GameData.Get().PlayerDataHandler.CurrentSoftCurrency);
		}

		public void ActivateSkill()
		{
			if (IsLocked() || IsActivated || IsActivatingInProgress())
			{
				Debug.LogWarning(TAG + "Skill " + _SkillNameLocKey + " cannot be activated now.");
				return;
			}

			// Only the bad icon is set on the purchase configuration; the cost comes from
			// _ActivateCostConfig.
			GamePurchaseManager.PurchaseForSoftCurrencyConfiguration purchaseConfig = new GamePurchaseManager.PurchaseForSoftCurrencyConfiguration();
			purchaseConfig._BadIcon = ParentGameData.SkillPurchaseBadIcon;
			GamePurchaseManager.Get().PurchaseForSoftCurrency(purchaseConfig, _ActivateCostConfig, ExecuteActivateSkill);
		}

		private bool ExecuteActivateSkill()
		{
			// The delay applies only when switching from an already active paired skill without
			// elite status and with a positive time. Example: A is active and B has
			// _TimeToActivate 60, so B's timer runs for 60 s while A stays active. Activating the
			// first skill of a pair happens at once.
			if (IsPairedSkillActivated() && !ParentGameData.SkillTree.EliteStatusUnlocked && _TimeToActivate > 0)
			{
				_ActivatingTimer.StartTimer(_TimeToActivate);
				// The timer is saved under the same "/Timer" key that Initialize loads, so a
				// switch in progress survives a reload.
				_ActivatingTimer.Save(GameSaveController.Get(), _SaveKey + "/Timer");

				if (_OnSkillStartedActivating != null) { _OnSkillStartedActivating(this); }
				// PairedSkill is not null here, because IsPairedSkillActivated already checked it.
				if (PairedSkill._OnPairedSkillStaredActivating != null) { PairedSkill._OnPairedSkillStaredActivating(this); }
				ParentGameData.SkillTree.OnSkillStartedActivating(this);
			}
			else
			{
				FinishActivating();
			}

			// The purchase callback gets true on both paths.
			return true;
		}

		private void OnActivatingTimerReachedZero(GameDataTimer timer)
		{
			_ActivatingTimer.StopTimer();
			_ActivatingTimer.Save(GameSaveController.Get(), _SaveKey + "/Timer");
			FinishActivating();
		}

		private void FinishActivating()
		{
			// The pair is deactivated and saved before this skill is set active, so at most one
			// skill of the pair is stored as activated.
			if (PairedSkill != null && PairedSkill.IsActivated)
			{
				PairedSkill.SetActivated(false);
			}
			SetActivated(true);

			if (_OnSkillActivated != null) { _OnSkillActivated(this); }
			if (PairedSkill != null && PairedSkill._OnPairedSkillActivated != null) { PairedSkill._OnPairedSkillActivated(this); }
			ParentGameData.SkillTree.OnSkillActivated(this);
		}

		private void SetActivated(bool activated)
		{
			IsActivated = activated;
			GameSaveController.Get().SetInt(_SaveKey, activated ? 1 : 0);
		}
	}
}
