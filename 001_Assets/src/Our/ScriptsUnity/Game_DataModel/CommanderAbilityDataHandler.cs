/*
 * Tracks one commander ability's progress: its current level and any running timed upgrade. Both
 * are persisted through GameSaveController under keys built from the ability data's GameDataID.
 * Initialize must run with the matching ability data first, because level lookups, save keys and
 * MaxAbilityLevel all read CommanderAbilityData. Upgrade buys with soft currency and then starts
 * the saved upgrade timer. When the timer reaches zero, the level rises, is saved, and the current
 * properties are refreshed before experience and level listeners are told. A hard-currency
 * purchase can fast-forward a running timer.
 */
using System;
using Our;

namespace Our {

	using SimpleJSON;
    using UnityEngine;

	[System.Serializable]
	public class CommanderAbilityDataHandler : IExperienceSource {

		private const string TAG = "CommanderAbilityDataHandler: ";

		/// <summary>
		/// {0} is filled with the ability data's GameDataID, so each ability keeps its own saved
		/// level and timer.
		/// </summary>
		private const string _AbilityLevelSaveKeyBase = "Arsenal/Abilities/{0}/Level";
		private const string _AbilityUpgradeTimerSaveKeyBase = "Arsenal/Abilities/{0}/UpgradeTimer";

        /// <summary>
        /// Level 0 means the ability has not been obtained yet, and IsAvailable is false.
        /// </summary>
        public      const int       _MinAbilityLevel            = 1;


        [SerializeField]
        private     Sprite          _AbilityIcon;
        [SerializeField]
        private     Sprite          _AbilityProfileImage;
        [SerializeField]
        private     LocalisedString _AbilityName;
        [SerializeField]
        private     LocalisedString _AbilityDescription;
        [SerializeField]
		private     CommanderSpecialAbilityBase _CommanderSpecialAbilityPrefab;

		public      OnAbilityLevelChangedDelegate       _OnAbilityLevelChanged;
		public      OnAbilityStartedUpgradingDelegate   _OnAbilityStartedUpgrade;



        [SerializeField]
        [HideInInspector]
		private     string          _CommanderAbilityGameDataID = string.Empty;
		/// <summary>
		/// Without SerializeField, Unity does not serialize this private timer. Its state comes
		/// from the save in Initialize_Level instead.
		/// </summary>
		private     GameDataTimer   _UpgradeTimer               = new GameDataTimer();

        [SerializeField]
        private     GamePurchaseManager.PurchaseForSoftCurrencyConfiguration    _StandardUpgradePurchaseConfig  = new GamePurchaseManager.PurchaseForSoftCurrencyConfiguration();
        [SerializeField]
        private     GamePurchaseManager.PurchaseForHardCurrencyConfiguration    _InstantUpgradePurchaseConfig   = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		public      int     CurrentLevel { get; private set; }


		public      string  CommanderAbilityGameDataID { get { return _CommanderAbilityGameDataID; } }

        public      Sprite  AbilityIcon             { get { return _AbilityIcon; } }
        public      Sprite  AbilityProfileImage     { get { return _AbilityProfileImage; } }
        public      string  AbilityName             { get { return _AbilityName;        } }
        public      string  AbilityDescription      { get { return _AbilityDescription; } }

        public CommanderSpecialAbilityBase CommanderSpecialAbilityPrefab { get { return _CommanderSpecialAbilityPrefab; } }

		public      CommanderAbilityDataBase CommanderAbilityData { get; private set; }

		public      int         MaxAbilityLevel     { get { return CommanderAbilityData.MaxAbilityLevel; } }
		/// <summary>
		/// With an empty level list, MaxAbilityLevel is 0, so a level-0 handler counts as at max
		/// level.
		/// </summary>
		public      bool        IsAtMaxLevel        { get { return CurrentLevel == MaxAbilityLevel; } }
        public      bool        IsAvailable         { get { return CurrentLevel >= _MinAbilityLevel; } }

		public      IRemainingTime  UpgradeTimer    { get { return _UpgradeTimer; } }


        private     CommanderAbilityDataBase.AbilityPropertiesBase  _CurrentAbilityProperties;



        public delegate void OnAbilityLevelChangedDelegate(int newLevel, int oldLevel);
		public delegate void OnAbilityStartedUpgradingDelegate();



		OnExperienceSourceChangedDelegate IExperienceSource.OnExperienceSourceChanged { get; set; }

		/// <summary>
		/// Sums _ProvidedExperience over levels 1 to CurrentLevel. For example, level 3 with 10, 20
		/// and 30 gives 60. Level 0 runs no lookups and gives 0.
		/// </summary>
		int IExperienceSource.CalcCurrentExperience() {
			int experience = 0;

			for (int levelIndex = 1; levelIndex <= CurrentLevel; ++levelIndex) {
				experience += GetAbilityLevelData(levelIndex)._ProvidedExperience;
			}

			return experience;
		}


        public CommanderAbilityDataHandler() {}

        public CommanderAbilityDataHandler(string commanderAbilityGameDataID) {
            _CommanderAbilityGameDataID = commanderAbilityGameDataID;
		}

		public int GetCurrentArsenalBuildingLevel() {
			return GameData.Get().ArsenalBuildingDataHandler.BuildingLevel;
		}



		/// <summary>
		/// A mismatched ID is only logged; the data is still used. It must be assigned before
		/// Initialize_Level, because the save keys read its GameDataID.
		/// </summary>
		public void Initialize(CommanderAbilityDataBase commanderAbilityData) {

			if (CommanderAbilityGameDataID != commanderAbilityData.GameDataID) {
				Debug.LogError(TAG + "Bad Commander Ability Game Data ID! Expected: \"{0}\", given: \"{1}\"."
					.Format_(CommanderAbilityGameDataID, commanderAbilityData.GameDataID));
			}

			CommanderAbilityData = commanderAbilityData;

			Initialize_Level();

			UpdateLevelBasedValues();
		}

		protected virtual void UpdateLevelBasedValues() {
			UpdateLevelBasedValues_LevelData();
		}



		// level
		public CommanderAbilityDataBase.AbilityLevelDataBase    GetAbilityLevelData(int level) { return CommanderAbilityData.GetAbilityLevelData(level); }
		public CommanderAbilityDataBase.AbilityLevelDataBase    GetCurrentLevelAbilityData() { return GetAbilityLevelData(CurrentLevel); }
		/// <summary>
		/// At max level this asks for a level past the list, which throws in the ability data
		/// classes shown. CanUpgrade and GetUnlockLevel check IsAtMaxLevel before calling it.
		/// </summary>
		public CommanderAbilityDataBase.AbilityLevelDataBase    GetNextLevelAbilityData() { return GetAbilityLevelData(CurrentLevel + 1); }
        public CommanderAbilityDataBase.AbilityLevelDataBase    GetFirstLevelAbilityData() { return GetAbilityLevelData(1); }
		public CommanderAbilityDataBase.AbilityLevelDataBase    GetLastLevelAbilityData() { return GetAbilityLevelData(MaxAbilityLevel); }


		// upgrading
		public bool IsUpgrading() {
			return _UpgradeTimer.IsTimerRunning();
		}

		/// <summary>
		/// The order of the &amp;&amp; checks matters: IsAtMaxLevel is tested before
		/// GetNextLevelAbilityData, so a maxed ability never looks up a level beyond its data.
		/// </summary>
		public bool CanUpgrade() {
			return !IsUpgrading()
				&& !IsAtMaxLevel
				&& GetNextLevelAbilityData()._RequiredArsenalBuildingLevel <= GetCurrentArsenalBuildingLevel();
		}

		/// <summary>
		/// Adds the arsenal building's own upgrading check on top of CanUpgrade.
		/// </summary>
		public bool CanUpgradeNow() {
			return CanUpgrade() && !GameData.Get().ArsenalBuildingDataHandler.IsCommanderAbilityUpgrading();
		}

		public void Upgrade() {
			if(CanUpgradeNow()) {
				// ExecuteUpgrade is passed as the purchase callback, and it re-checks
				// CanUpgradeNow before starting the timer.
				GamePurchaseManager.Get().PurchaseForSoftCurrency(_StandardUpgradePurchaseConfig, GetNextLevelAbilityData()._StandardUpgradeCostConfig, ExecuteUpgrade);
			}
		}

        /// <summary>
        /// A level-0 ability rises to level 1 directly once the arsenal requirement is met, with no
        /// purchase or timer.
        /// </summary>
        public void OnArsenalBuildingLevelChanged() {

            if(CurrentLevel < 1 && CanUpgrade()) {
                IncreaseLevel();
            }
        }

		private bool ExecuteUpgrade() {
			bool canUpgrade = CanUpgradeNow();

			if(canUpgrade) {
				_UpgradeTimer.StartTimer(GetNextLevelAbilityData()._UpgradeTime);
				// Saving right away lets Initialize_Level's Load restore a running upgrade after a
				// restart.
				_UpgradeTimer.Save(GameSaveController.Get(), GetAbilityUpgradeTimerSaveKey());

				if(_OnAbilityStartedUpgrade != null) {
					_OnAbilityStartedUpgrade();
				}
			}

			return canUpgrade;
		}


		// instant finish
		public int CalcInstantFinishUpgradeCostHC() {
			int cost = 0;

			if(CanInstantFinishUpgrade()) {
				// The hard-currency cost is derived from the remaining seconds. It stays 0 when no
				// upgrade is running or no time is left.
				cost = GameData.Get().PlayerDataHandler.CalcTimeToHardCurrency(_UpgradeTimer.CalcRemainingSeconds());
			}

			return cost;
		}

		public bool CanInstantFinishUpgrade() {
			return IsUpgrading() && _UpgradeTimer.CalcRemainingSeconds() > 0.0f;
		}

		public void InstantFinishUpgrade() {
			if(CanInstantFinishUpgrade()) {
				// The cost is computed at call time and wrapped in a cost configuration for the
				// purchase. The callback re-checks before finishing.
				GamePurchaseManager.Get().PurchaseForHardCurrency(_InstantUpgradePurchaseConfig, new BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration(CalcInstantFinishUpgradeCostHC()), ExecuteInstantFinishUpgrade);
			}
		}

		private bool ExecuteInstantFinishUpgrade() {
			bool canFinish = CanInstantFinishUpgrade();

			if(canFinish) {
				// Fast-forwarding and then saving keeps the stored timer in step with the finished
				// upgrade.
				_UpgradeTimer.FastForwardTimerToNow();
				_UpgradeTimer.Save(GameSaveController.Get(), GetAbilityUpgradeTimerSaveKey());
			}

			return canFinish;
		}




        public bool IsLocked() {
            // Only a level-0 ability whose first level needs a higher arsenal level is locked. A
            // level-0 ability with the requirement met is neither locked nor available.
            return CurrentLevel == 0 
                && GetAbilityLevelData(1)._RequiredArsenalBuildingLevel > GetCurrentArsenalBuildingLevel();
        }

        public int GetUnlockLevel() {
            // At max level there is no next level, so the current level's requirement is reported
            // instead.
            return (IsAtMaxLevel ? GetCurrentLevelAbilityData() : GetNextLevelAbilityData())._RequiredArsenalBuildingLevel;
        }



		private void Initialize_Level() {
			// Defaults to 0 when nothing is saved, so a new ability starts unobtained.
			CurrentLevel = GameSaveController.Get().GetInt(GetAbilityLevelSaveKey(), 0);
			_UpgradeTimer.Load(GameSaveController.Get(), GetAbilityUpgradeTimerSaveKey());
			// Each Initialize call adds another subscription to _OnReachZero.
			_UpgradeTimer._OnReachZero += OnUpgradeTimerFinished;
		}

		private void OnUpgradeTimerFinished(GameDataTimer timer) {
			// The level rises only when the timer reports that its timed operation can finish.
			if(_UpgradeTimer.CanFinishTimedOperation) {
				IncreaseLevel();
			}
		}

		private void IncreaseLevel() {
			int oldLevel = CurrentLevel;
			int newLevel = CurrentLevel + 1;

			CurrentLevel = newLevel;
			// The timer is stopped before both saves, so the stored timer shows no running upgrade
			// for the new level.
			_UpgradeTimer.StopTimer();

			GameSaveController.Get().SetInt(GetAbilityLevelSaveKey(), newLevel);
			_UpgradeTimer.Save(GameSaveController.Get(), GetAbilityUpgradeTimerSaveKey());

			// Properties are refreshed before listeners run, so they see the new level's values.
			UpdateLevelBasedValues();

			this.ExperienceSourceChanged();

			if(_OnAbilityLevelChanged != null) {
				_OnAbilityLevelChanged(newLevel, oldLevel);
			}
		}

		private string GetAbilityLevelSaveKey() {
			return _AbilityLevelSaveKeyBase.Format_(CommanderAbilityData.GameDataID);
		}

		private string GetAbilityUpgradeTimerSaveKey() {
			return _AbilityUpgradeTimerSaveKeyBase.Format_(CommanderAbilityData.GameDataID);
		}

        public CommanderAbilityDataBase.AbilityPropertiesBase CurrentAbilityProperties { 
            get {
                // Only logs. At level 0 the returned value is null, as set by
                // UpdateLevelBasedValues_LevelData.
                if(!IsAvailable) {
                    Debug.LogError(TAG + "Accessing ability properties while ability wasn't even purchased!");
                }
                return _CurrentAbilityProperties; 
            } 
            set { _CurrentAbilityProperties = value; }
        }

        /// <summary>
        /// Below _MinAbilityLevel there is no level data to read, so the properties are cleared.
        /// Otherwise they point at the current level's entry.
        /// </summary>
        private void UpdateLevelBasedValues_LevelData() {
            if(!IsAvailable) {
                CurrentAbilityProperties = null;
            } else {
                CurrentAbilityProperties = GetAbilityLevelData(CurrentLevel).AbilityProperties;
            }
        }

    }
}
