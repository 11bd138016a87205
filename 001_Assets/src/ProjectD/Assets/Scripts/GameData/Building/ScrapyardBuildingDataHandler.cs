/*
 * Runs the scrapyard building: per-level tables, a pool of scout missions, the missions the player
 * is currently offered, missions in progress in paid or level-granted slots, and a soft-currency
 * generator that fills over time. Level changes go through UpdateLevelBasedValues, which refreshes
 * the current level row, the offered and ongoing mission lists, the scout counts and the generator
 * timer. Starting, revealing and collecting a mission each write the changed slot to
 * GameSaveController right away, and the lists are rebuilt from those keys on load. The offered
 * and ongoing lists are shared by most mission methods, and the ongoing list has to be filled
 * before any slot query.
 */
namespace Our {
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.Serialization;
	using Newtonsoft.Json;
	using System;
	using Our.TableEditor;
	using UnityEngine.Assertions;
	using Our.UI;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Only members marked JsonProperty are serialized to JSON; the runtime lists, timers and
	/// events are left out.
	/// </summary>
	[JsonObject( MemberSerialization.OptIn )]
	public class ScrapyardBuildingDataHandler : BuildingDataHandlerBase, IGameDataWithSlots {

		private const string TAG = "ScrapyardBuildingDataHandler: ";

		/// <summary>
		/// One row per building level; row N sits at index N-1 of _BuildingLevelData.
		/// </summary>
		[System.Serializable]
		public class BuildingLevelData : BuildingDataHandlerBase.BuildingLevelDataBase {

			[JsonProperty, IncrementedNumberColumn]
			[SerializeField]
			[Tooltip( "Number of available short missions." )]
			public int _AvailableShortMissionCount;

			[JsonProperty, IncrementedNumberColumn]
			[SerializeField]
			[Tooltip( "Number of available medium missions." )]
			public int _AvailableMediumMissionCount;

			[JsonProperty, IncrementedNumberColumn]
			[SerializeField]
			[Tooltip( "Number of available long missions." )]
			public int _AvailableLongMissionCount;

			[JsonProperty, IncrementedNumberColumn]
			[SerializeField]
			[Tooltip( "Number of slots for ongoing missions; maximum count of simultaneous missions." )]
			public int _OngoingMisionSlotsCount;

			[JsonProperty, IncrementedNumberColumn]
			[SerializeField]
			[Tooltip( "Number of available scouts for missions." )]
			public int _AvailableScoutsCount;

			[JsonProperty]
			[SerializeField]
			public int _HardCurrencyMissionRewardPerHour;
			
			[JsonProperty, ExpandColumn]
			[SerializeField]
			[FormerlySerializedAs("_GeneratedSoftCurrency")]
			[FormerlySerializedAs("_GeneratedSoftCurrencyPerHour")]
			public SoftCurrency _MaxGeneratedSoftCurrency = new SoftCurrency();

			/// <summary>
			/// Time in minutes for the generator to go from empty to _MaxGeneratedSoftCurrency at
			/// this level.
			/// </summary>
			[JsonProperty]
			[SerializeField]
			[TimeAttribute( TimeAttribute.ValueType.Minutes )]
			public int _TimeToFillGeneratedResourcesMins = 60;
			/// <summary>
			/// Converts the fill time to seconds, for example the default 60 minutes gives 3600
			/// seconds.
			/// </summary>
			public int TimeToFillGeneratedResourcesSecs { get {
				return _TimeToFillGeneratedResourcesMins * TimeAttribute.kSecondsPerMinute;
			} }

			[JsonProperty, ExpandColumn]
			[SerializeField]
			public SoftCurrency _SoftCurrencyMissionRewardPerHour = new SoftCurrency();

			[JsonProperty, ExpandColumn]
			[SerializeField]
			public ScoutMissionRewardProbability _ScoutMissionRewardProbability = new ScoutMissionRewardProbability();

		}

		public enum ScoutMissionClass {

			Short = 0,
			Medium,
			Long,

		}

		public enum ScoutMissionRewardType {
			
			None,
			Random,
			SpinTicked,
			Diamonds,
			Coins,
			Scrap

		}

		/// <summary>
		/// Relative weights for resolving a Random reward; they do not need to add up to 1, since
		/// GetRandomRewardType draws against their sum.
		/// </summary>
		[Serializable]
		public struct ScoutMissionRewardProbability {

			[SerializeField] public float _Coins;
			[SerializeField] public float _Scrap;

			[SerializeField] public float _Diamonds;
			[SerializeField] public float _SpinTicket;

		}
		
		/// <summary>
		/// One entry of the mission pool, offered only while the building level is inside
		/// _LevelRangeToUnlock. Its duration, not _MissionClass, decides which of the short, medium
		/// and long quotas it counts against.
		/// </summary>
		[RowData(label:"Mission Count")]
		[Serializable]
		public class ScoutMissionData {

			public const int _RewardCount = 3;

			[JsonProperty]
			[SerializeField]
			[LocalisedString][Tooltip( "Localisation key with name of this mission." )]
			public string _MissionNameLocKey;

			[JsonProperty]
			[SerializeField]
			[LocalisedString][Tooltip( "Localisation key with description of this mission." )]
			public string _MissionDescriptionLocKey;

			[JsonProperty]
			[SerializeField]
			public ScoutMissionClass _MissionClass;

			[JsonProperty]
			[SerializeField]
			[TimeAttribute(TimeAttribute.ValueType.Minutes)][Tooltip( "Mission duration. [min]" )]
			public int _MissionDuration;
			public int MissionDurationMins { get { return _MissionDuration; } }
			public int MissionDurationSecs { get { return _MissionDuration * TimeAttribute.kSecondsPerMinute; } }

			[JsonProperty]
			[SerializeField]
			[Tooltip( "Number of required scouts." )]
			public int _RequiredScoutsCount;

			[JsonProperty]
			[SerializeField]
			public ScoutMissionRewardType _Reward1;

			[JsonProperty]
			[SerializeField]
			public ScoutMissionRewardType _Reward2;

			[JsonProperty]
			[SerializeField]
			public ScoutMissionRewardType _Reward3;

			[JsonProperty, ExpandColumn]
			[SerializeField]
			[Tooltip("Level range of Scrapyard Building which unlocks this mission.")]
			public IntRange _LevelRangeToUnlock;
			
			/// <summary>
			/// Returns a new array on each call, so callers can change it without touching the
			/// mission entry.
			/// </summary>
			public ScoutMissionRewardType[] GetRewards() {
				return new ScoutMissionRewardType[] { _Reward1, _Reward2, _Reward3 };
			}
		}

		/// <summary>
		/// State of one ongoing-mission slot. The slot counts as occupied while _Timer reports
		/// running. Because this is a struct, list reads give a copy, so every change has to be
		/// written back into _OngoingScoutMissions.
		/// </summary>
		private struct OngoingScoutMissionData {

			public ScoutMissionData _ScoutMissionData;
			public GameDataTimer _Timer;
			public int _ScrapyardLevel;
			public ScoutMissionRewardType[] _Rewards;

			/// <summary>
			/// Fills all three reward positions with Random. A new or cleared slot therefore
			/// reports its rewards as not yet revealed.
			/// </summary>
			public void ResetRewards() {
				_Rewards = new ScoutMissionRewardType[3];
				for ( int i=0;i<_Rewards.Length;i++ ) {
					_Rewards[i] = ScoutMissionRewardType.Random; //Changing randoms to appropriate rewards is called on Collect.
				}
			}

			/// <summary>
			/// True once no position still holds Random, which is the case after
			/// RevealRandomRewards has run.
			/// </summary>
			public bool AreRandomRevardsRevealed() {
				return ArrayExtensions.IndexOf(_Rewards, ScoutMissionRewardType.Random).IsValidIndex() == false;
			} 
		}
		
		/// <summary>
		/// Totals gathered by SumMissionRewards for one collection; AddRewardToUser credits the
		/// soft and hard currency parts.
		/// </summary>
		public class ScoutMissionReward {
			public int _HardCurrency;
			public int _SpinTickets;
			public SoftCurrency _SoftCurrency = new SoftCurrency();
		}

		[StructLayout(LayoutKind.Sequential, Size = 1)]
		public struct ScoutMissionRewardValue {
			public ScrapyardBuildingDataHandler.ScoutMissionRewardType Type { get; private set; }
			public int Value { get; private set; }
			
			#pragma warning disable  //WARNING - NonConstructorDefaultInitializedVariableHasDefaultConstructor
			public ScoutMissionRewardValue( 
				ScrapyardBuildingDataHandler.ScoutMissionRewardType type,
				int value
			) {
				Type = type;
				Value = value;
			}
			#pragma warning restore
		}

		/// <summary>
		/// Duration class worked out by comparing a mission's minutes with the two threshold
		/// fields.
		/// </summary>
		private enum MissionDurationType {
			Short, Medium, Long,
		}

		private const string _BuildingLevelSaveKey = "Scrapyard/BuildingLevel";
		private const string _UpgradeTimerSaveKey = "Scrapyard/UpgradeTimer";
		private const string _GeneratedSoftCurrencyTimerSaveKey = "Scrapyard/GeneratedSCTimer";
		private const string _GeneratedSoftCurrencyStoredSaveKey = "Scrapyard/GeneratedSCStored";

		private const bool _RemoveMissionFromAvailableWhenNotInLevelRange = true;

		/// <summary>
		/// Per-slot save keys take the slot index, for example slot 2, reward 1 gives
		/// "Scrapyard/OngoingMission/2/Reward/1". A stored -1 marks an empty slot.
		/// </summary>
		private const string _AvailableScoutMissionIndexSaveKeyBase = "Scrapyard/AvailableScoutMissionIndex/{0}";
		private delegate bool ScoutMissionValidatorDelegate( ScoutMissionData missionData );
		private const string _OngoingMissionTimerSaveKeyBase = "Scrapyard/OngoingMission/{0}/Timer";
		private const string _OngoingMissionIndexSaveKeyBase = "Scrapyard/OngoingMission/{0}/MissionIndex";
		private const string _OngoingMissionScrapyardLevelSaveKeyBase = "Scrapyard/OngoingMission/{0}/ScrapyardLevel";
		private const string _OngoingMissionRewardSaveKeyBase = "Scrapyard/OngoingMission/{0}/Reward/{1}";
		private const string _OngoingMissionsSlotDataHandlerSaveKey = "Scrapyard/OngoingMission/Slots";

		/// <summary>
		/// A mission of this many minutes or fewer counts as short; anything longer up to the
		/// medium threshold counts as medium, and the rest counts as long.
		/// </summary>
		[SerializeField][JsonProperty]
		[Tooltip ("Maximal duration of a scout mission to be considered 'short'. [min]" )]
		[TimeAttribute(TimeAttribute.ValueType.Minutes)]
		public int _ThresholdTimeForShortScoutMission = 1;
		
		[SerializeField][JsonProperty]
		[Tooltip ("Maximal duration of a scout mission to be considered 'medium'. [min]" )]
		[TimeAttribute(TimeAttribute.ValueType.Minutes)]
		public int _ThresholdTimeForMediumScoutMission = 10;

		/// <summary>
		/// Generated amount equal to this many seconds of filling must build up before
		/// CanCollectGeneratedResources becomes true.
		/// </summary>
		[SerializeField][TimeAttribute(TimeAttribute.ValueType.Seconds)]
		public int _ResourceGeneratorTimeToDisplayIconSecs = 60;
		
		[JsonProperty]
		[SerializeField]
		public List<BuildingLevelData> _BuildingLevelData = new List<BuildingLevelData>();

		[SerializeField][JsonProperty]
		public List<ScoutMissionData> _ScoutMissions = new List<ScoutMissionData>();

		[SerializeField][JsonProperty]
		public PremiumSlotData _OngoingMissionsPremiumSlotData = new PremiumSlotData();
		[SerializeField] GamePurchaseManager.PurchaseForHardCurrencyConfiguration _PurchaseScoutMissionPremiumSlotConfiguration = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		/// <summary>
		/// Row for the current level while built, or a default row of zeros while not built, so
		/// readers get zero counts.
		/// </summary>
		BuildingLevelData _CurrentBuildingData;

		/// <summary>
		/// Missions currently offered, indexed by offer slot. Entries can be null when the pool had
		/// nothing left to fill a slot.
		/// </summary>
		private List<ScoutMissionData> _AvailableScoutMissions = new List<ScoutMissionData>();
		/// <summary>
		/// One entry per ongoing-mission slot, built from save data by
		/// UpdateOngoingScoutMissionsList.
		/// </summary>
		private List<OngoingScoutMissionData> _OngoingScoutMissions = new List<OngoingScoutMissionData>();

		public OnScoutMissionStartedDelegate _OnScoutMissionStarted;
		public OnScoutMissionClearedDelegate _OnScoutMissionCleared;
		public OnScoutMissionFinishedDelegate _OnScoutMissionFinished;
		public OnScoutCountsChangedDelegate _OnScoutCountsChanged;
		public OnResourceGenerationFinished _OnResourceGenerationFinished;

		/// <summary>
		/// Decides how many ongoing-mission slots exist. It uses the per-level counts below plus
		/// any premium slots.
		/// </summary>
		public SlotsDataHandler _OngoingMisionsSlotDataHandler = new SlotsDataHandler();

		/// <summary>
		/// The slot handler reads per-level slot counts through these explicit members; level is
		/// 1-based like GetBuildingLevelData.
		/// </summary>
		int IGameDataWithSlots.GetNumberOfSlotsForLevel(int level) { return GetBuildingLevelData(level)._OngoingMisionSlotsCount; }
		int IGameDataWithSlots.CurrentLevel { get { return this.BuildingLevel; } }
		int IGameDataWithSlots.MaxLevel { get { return this.MaxBuildingLevel; } }
		GamePurchaseManager.PurchaseForHardCurrencyConfiguration IGameDataWithSlots.PurchasePremiumSlotConfiguration { get { return _PurchaseScoutMissionPremiumSlotConfiguration; } }

		public override string GameDataTypeID { get { return "ScrapyardBuilding"; } }
		
		/// <summary>
		/// The number of levels equals the number of level rows; setting it resizes the table.
		/// </summary>
		public override int MaxBuildingLevel {
			get { return _BuildingLevelData.Count; }
			set { _BuildingLevelData.SetSize( value ); }
		}

		/// <summary>
		/// Logs an error but still returns the stored row when read before the building exists.
		/// </summary>
		public BuildingLevelData CurrentBuildingData {
			get { 
				if( IsBuildingBuilt == false ) {
					Debug.LogError( TAG + "Accessing scrapyard building data while building is not even built!" );
				}
				return _CurrentBuildingData;
			}
			private set { _CurrentBuildingData = value; }
		}

		public override string BuildingName { get{ return Localisation.Get().GetString( "SCRAPYARD_BUILDING_NAME" ); } }

		public override string BuildingLevelSaveKey { get { return _BuildingLevelSaveKey; } }
		protected override string BuildingTimerSaveKey { get { return _UpgradeTimerSaveKey; } }

		/// <summary>
		/// Destroys the ongoing-mission timers when the handler shuts down, in addition to the base
		/// shutdown.
		/// </summary>
		public override void DeInitialize() {
			base.DeInitialize();

			ClearMissionList();

		}

		/// <summary>
		/// Destroys each slot timer before the list is emptied, since only the list holds the
		/// timers.
		/// </summary>
		void ClearMissionList() {
			foreach ( OngoingScoutMissionData data in _OngoingScoutMissions ) {
				GameDataTimer.SafeDestroyTimer(data._Timer);
			}
			_OngoingScoutMissions.Clear();
		}

		/// <summary>
		/// Creates the mission slot handler and the generator timer before base.Initialize.
		/// UpdateLevelBasedValues in this class uses the generator timer, so that timer has to
		/// exist before any level update.
		/// </summary>
		public override void Initialize() {
			InitializeScoutsMissionsData();
			InitializeGeneratedSoftCurrency();
			
			base.Initialize();
		}

		public override BuildingDataHandlerBase.BuildingLevelDataBase GetBuildingLevelDataBase( int level ) { return GetBuildingLevelData( level ); }

		/// <summary>
		/// Levels are 1-based, so level 1 reads index 0. Level 0 or a level above MaxBuildingLevel
		/// is outside the list.
		/// </summary>
		public BuildingLevelData GetBuildingLevelData( int level ) {
			return _BuildingLevelData[level - 1];
		}

		/// <summary>
		/// Each level change or premium slot change passes through here. It refreshes the current
		/// row and, only while built, the mission lists and scout counts, then the generator timer.
		/// </summary>
		protected override void UpdateLevelBasedValues() {
			base.UpdateLevelBasedValues();

			if( IsBuildingBuilt ) {
				CurrentBuildingData = GetBuildingLevelData( this.BuildingLevel );
				UpdateScoutMissionsLevelBaseValues();
				
			}else {
				// A fresh zeroed row keeps CurrentBuildingData non-null before the building is
				// built.
				CurrentBuildingData = new ScrapyardBuildingDataHandler.BuildingLevelData();
			}

			UpdateLevelBasedValuesForGeneratedSoftCurrency();
		}

		/// <summary>
		/// Banks the generator's progress before the level changes, so the amount earned at the old
		/// rate is not recomputed at the new rate.
		/// </summary>
		protected override void OnBeforeBuildingUpgrade () {
			base.OnBeforeBuildingUpgrade();

			OnBeforeBuildingUpgrade_GeneratedSoftCurrency();
		}

		#region Missions

		public int AllScoutsCount { get; private set; }
		public int AvailableScoutsCount { get; private set; }

		/// <summary>
		/// Adds the required scouts of each occupied slot, for example two missions needing 2 and 1
		/// scouts give 3.
		/// </summary>
		public int CalculateScoutsOnMissionsCount() {
			int result = 0;
			for ( int i=0, cnt=GetOngoingScoutMissionSlotCount();i<cnt ;i++ ) {
				if ( IsOngoingScoutMissionOnSlot(i) ) {
					result += GetOngoingScoutMissionData(i)._RequiredScoutsCount;
				}
			}
			return result;
		}

		public int GetAvailableScoutMissionsCount() { return _AvailableScoutMissions.Count; }
		public ScoutMissionData GetAvailableScoutMissionData( int availableScoutMissionSlotIndex ) {
			return _AvailableScoutMissions[availableScoutMissionSlotIndex];
		} 
		
		/// <summary>
		/// The offer count for a level is the sum of its short, medium and long quotas.
		/// </summary>
		public int CalculateAvailableMissionsCountForLevel(int level) {
			BuildingLevelData buildingData = GetBuildingLevelData(level);
			return buildingData._AvailableShortMissionCount + buildingData._AvailableMediumMissionCount + buildingData._AvailableLongMissionCount;
		}

		/// <summary>
		/// True when at least one ongoing slot has a timer that is not running.
		/// </summary>
		public bool CanStartScoutMission() {
			return _OngoingScoutMissions.FindIndex(m => m._Timer.IsRunning == false ).IsValidIndex();
		}
		/// <summary>
		/// Also needs enough free scouts, for example a mission needing 3 scouts cannot start when
		/// only 2 are available.
		/// </summary>
		public bool CanStartScoutMission( int availableScoutMissionSlotIndex ) {
			var missionData = GetAvailableScoutMissionData( availableScoutMissionSlotIndex );
			return CanStartScoutMission()
					&& ( missionData._RequiredScoutsCount <= AvailableScoutsCount );
		}

		/// <summary>
		/// Moves an offered mission into the first free ongoing slot and returns that slot index,
		/// or -1 when it cannot start. The slot remembers the building level at start, so rewards
		/// later use that level's row.
		/// </summary>
		public int StartScoutMission( int availableScoutMissionSlotIndex ) {
			int missionSlotIndex = -1;
			if ( CanStartScoutMission(availableScoutMissionSlotIndex) ) {
                // Same search as CanStartScoutMission, so a free slot is found here.
                missionSlotIndex = _OngoingScoutMissions.FindIndex(m => m._Timer.IsRunning == false );
				var scoutMissionData = _AvailableScoutMissions[availableScoutMissionSlotIndex];

				// Works on a copy of the slot struct; the edits only count once it is written back
				// below.
				OngoingScoutMissionData ongoingMissionData = _OngoingScoutMissions[missionSlotIndex];

				ongoingMissionData._ScoutMissionData = scoutMissionData;
				ongoingMissionData._Timer.StartTimer( scoutMissionData._MissionDuration * TimeAttribute.kSecondsPerMinute );
				ongoingMissionData._ScrapyardLevel = BuildingLevel;
				ongoingMissionData.ResetRewards();

				//Also need to resave structs for changes because it is passed as a value.
				_OngoingScoutMissions[missionSlotIndex] = ongoingMissionData;

				//Save
				GameSaveController.Get().SetInt( GetOngoingMissionIndexSaveKey( missionSlotIndex ), GetScoutMissionIndex(scoutMissionData) );
				ongoingMissionData._Timer.Save( GameSaveController.Get(), GetOngoingMissionTimerSaveKey( missionSlotIndex ) );
				GameSaveController.Get().SetInt( GetOngoingMissionScrapyardLevelSaveKey( missionSlotIndex ), ongoingMissionData._ScrapyardLevel );
				for ( int rewardIndex=0;rewardIndex<ongoingMissionData._Rewards.Length; rewardIndex++ ) {
					GameSaveController.Get().SetInt( GetOngoingMissionRewardSaveKey( missionSlotIndex, rewardIndex ), (int)ongoingMissionData._Rewards[rewardIndex] );
				}

				//Recalculate scout count. Not so expensive so no optimization.
				UpdateScoutCounts();
				// The started mission is now ongoing, so this rebuild replaces its offer slot with
				// another mission from the pool.
				UpdateAvailableScoutMissionsList();

				if( _OnScoutMissionStarted != null ) {
					_OnScoutMissionStarted( missionSlotIndex );
				}

			}
			// Stays -1 when the mission could not be started, and no save or event happens in that
			// case.
			return missionSlotIndex;
		}

		public int GetOngoingScoutMissionSlotCount() { return _OngoingMisionsSlotDataHandler.GetCurrentSlotCount(); }
		/// <summary>
		/// A slot is occupied while its timer is running; a finished but uncollected mission still
		/// holds its slot until collection stops the timer.
		/// </summary>
		public bool IsOngoingScoutMissionOnSlot ( int ongoingScoutMissionSlot ) { return _OngoingScoutMissions[ongoingScoutMissionSlot]._Timer.IsRunning; }
		public ScoutMissionData GetOngoingScoutMissionData( int ongoingScoutMissionSlot ) {
			return IsOngoingScoutMissionOnSlot(ongoingScoutMissionSlot) ? _OngoingScoutMissions[ongoingScoutMissionSlot]._ScoutMissionData : null;
		}
		public IRemainingTime GetOngoingScoutMissionTimer ( int ongoingScoutMissionSlot ) {
			return IsOngoingScoutMissionOnSlot(ongoingScoutMissionSlot) ? _OngoingScoutMissions[ongoingScoutMissionSlot]._Timer : null;
		}

		/// <summary>
		/// Compares by reference against each slot's mission entry, including slots whose cleared
		/// entry is null.
		/// </summary>
		public bool IsMissionOngoing( ScoutMissionData scoutMissionData ) {
			return _OngoingScoutMissions.FindIndex( d => d._ScoutMissionData == scoutMissionData ).IsValidIndex();
		}

		public bool AreOngoingMissionRewardsRevealed( int ongoingScoutMissionSlot ) { return _OngoingScoutMissions[ongoingScoutMissionSlot].AreRandomRevardsRevealed(); }
		/// <summary>
		/// Returns null until the timer allows finishing. Otherwise it first turns any Random into
		/// a concrete type, then returns the slot's own array rather than a copy.
		/// </summary>
		public ScoutMissionRewardType[] GetOngoingMissionRevealedRewardTypes( int ongoingScoutMissionSlot ) {
			ScoutMissionRewardType[] result = null;
			if ( CanCollectRewardsFromMission( ongoingScoutMissionSlot ) ) {
				if( !AreOngoingMissionRewardsRevealed( ongoingScoutMissionSlot ) ) {
					RevealRandomRewards( ongoingScoutMissionSlot );
				}
				result = _OngoingScoutMissions[ongoingScoutMissionSlot]._Rewards;
			}
			return result;
		}

		/// <summary>
		/// Builds the display list of rewards, skipping None entries. Amounts come from the level
		/// saved with the slot.
		/// </summary>
		public List<ScoutMissionRewardValue> GetOngoingMissionRevealedRewardValues( int ongoingScoutMissionSlot ) {
			var rewardTypes = GetOngoingMissionRevealedRewardTypes(ongoingScoutMissionSlot);
			List<ScoutMissionRewardValue> rewards = new List<ScoutMissionRewardValue>();
			for ( int i=0;i<rewardTypes.Length;i++ ) {
				if ( rewardTypes[i] == ScrapyardBuildingDataHandler.ScoutMissionRewardType.None )
					continue;

				int rewardValue = CalcScoutMissionRewardValueForOngoingMission( rewardTypes[i], ongoingScoutMissionSlot );
				rewards.Add( new ScoutMissionRewardValue(rewardTypes[i], rewardValue) );
			}
			return rewards;
		}

		/// <summary>
		/// True when the slot's timer says its timed operation can finish, meaning the mission
		/// duration has passed.
		/// </summary>
		public bool CanCollectRewardsFromMission( int ongoingScoutMissionSlot ) {
			return _OngoingScoutMissions[ongoingScoutMissionSlot]._Timer.CanFinishTimedOperation;
		}

		/// <summary>
		/// False when the reward holds any soft currency type that the player already has at or
		/// above its cap. The hard currency part is not checked here.
		/// </summary>
		public bool CanCollectRewardsFromMissionNow( int ongoingScoutMissionSlot ) {
			bool result = true;
			ScoutMissionReward reward = CalculateScoutMissionReward(ongoingScoutMissionSlot);
			var playerDataHandler = GameData.Get().PlayerDataHandler;
			for ( int i=0; result && i<SoftCurrency.Count; i++ ) {
				SoftCurrencyType curType = (SoftCurrencyType)i;
				if ( reward._SoftCurrency[curType] > 0 ) {
					SoftCurrency curerntSoftCurrency = playerDataHandler.CurrentSoftCurrency;
					int maxCapacity = playerDataHandler.MaxSoftCurrency[curType];

					if( curerntSoftCurrency[curType] >= maxCapacity ) {
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Credits the rewards, then clears the slot and saves the cleared state. When a soft
		/// currency is at its cap it only shows a warning and the mission stays in its slot.
		/// </summary>
		public void CollectRewardsFromMission( int slotIndex ) {
			if ( CanCollectRewardsFromMission( slotIndex ) ) {
				if( !CanCollectRewardsFromMissionNow(slotIndex) ) {
					SimpleMessagePopup.Get().ShowWarning( Localisation.Get().GetString("CURRENCY_MAXIMUM_CAPACITY_REACHED") );
				}else {
					AddRewardToUser( CalculateScoutMissionReward(slotIndex) );

					TCSoundManager.Get().GuiAudioSource.PlayClip("scrapyard_building");

					// Clearing stops the timer, which frees the slot for CanStartScoutMission and
					// removes its scouts from CalculateScoutsOnMissionsCount.
					OngoingScoutMissionData missionData = _OngoingScoutMissions[slotIndex];
					missionData._Timer.StopTimer();
					missionData._ScoutMissionData = null;
					missionData._ScrapyardLevel = -1;
					missionData.ResetRewards();
					missionData._Timer.Save( GameSaveController.Get(), GetOngoingMissionTimerSaveKey( slotIndex ) );
					GameSaveController.Get().SetInt( GetOngoingMissionIndexSaveKey( slotIndex ), -1 );
					GameSaveController.Get().SetInt( GetOngoingMissionScrapyardLevelSaveKey( slotIndex ), -1 );
					for ( int i=0; i<missionData._Rewards.Length; i++ ) {
						GameSaveController.Get().SetInt( GetOngoingMissionRewardSaveKey( slotIndex, i ), (int)missionData._Rewards[i] );
					}
					_OngoingScoutMissions[slotIndex] = missionData; // In order to save mission data.

					//Update scout count
					UpdateScoutCounts();

					if ( _OnScoutMissionCleared != null ) {
						_OnScoutMissionCleared( slotIndex );
					}
				}
			}
		}

		/// <summary>
		/// Empties both mission lists; they are filled again from save data on the next level
		/// update while the building is built.
		/// </summary>
		void InitializeScoutsMissionsData() {
			_AvailableScoutMissions.Clear();
			_OngoingScoutMissions.Clear();

			// Passing UpdateLevelBasedValues as the callback means unlocking a premium slot grows
			// the ongoing list right away.
			_OngoingMisionsSlotDataHandler.Initialize(
				gameDataWithSlots: this,
				premiumSlotData: _OngoingMissionsPremiumSlotData,
				saveKeyBase: _OngoingMissionsSlotDataHandlerSaveKey,
				onUnlockedPremiumSlotsChanged: UpdateLevelBasedValues
			);
		}

		/// <summary>
		/// The offer list is rebuilt first so it can skip missions already ongoing; scout counts
		/// come last because they read the ongoing slots.
		/// </summary>
		void UpdateScoutMissionsLevelBaseValues() {
			UpdateAvailableScoutMissionsList();
			UpdateOngoingScoutMissionsList();
			UpdateScoutCounts();
		}

		/// <summary>
		/// Fires _OnScoutCountsChanged only when a value actually changes, for example 5 scouts
		/// with 3 away gives (2, 5).
		/// </summary>
		void UpdateScoutCounts() {
			int allScoutsCount = CurrentBuildingData._AvailableScoutsCount;
			int availableScoutsCount = allScoutsCount - CalculateScoutsOnMissionsCount();
			if ( allScoutsCount != AllScoutsCount || availableScoutsCount != AvailableScoutsCount ) {
				AllScoutsCount = allScoutsCount;
				AvailableScoutsCount = availableScoutsCount;
				if ( _OnScoutCountsChanged != null ) {
					_OnScoutCountsChanged( AvailableScoutsCount, AllScoutsCount );
				}
			}
		}

		/// <summary>
		/// Keeps one offer per quota slot. A slot holding a mission is kept unless the mission left
		/// the level range or became ongoing. On first fill the slot is loaded from its save key.
		/// Empty slots are filled at random from GetPossibleAvailableScoutMissions, and the chosen
		/// pool index is saved.
		/// </summary>
		void UpdateAvailableScoutMissionsList() {
			int availableMissionCount = CurrentBuildingData._AvailableShortMissionCount + CurrentBuildingData._AvailableMediumMissionCount + CurrentBuildingData._AvailableLongMissionCount;
			// Walks over the offer slots for the current level. While the list is shorter than i,
			// this index is filled for the first time.
			for ( int i=0;i<availableMissionCount;i++ ) {
				//Find available mission data.
				bool shouldChangeSaveFile = _AvailableScoutMissions.Count > i;

				ScoutMissionData slotScoutMissionData = null;
				bool shouldCleanSave = false;
				if ( shouldChangeSaveFile ) {
					slotScoutMissionData = _AvailableScoutMissions[i];

					//Check if the current mission is out of range. In that case new mission shall be picked.
					if ( slotScoutMissionData != null && slotScoutMissionData._LevelRangeToUnlock.IsIn( BuildingLevel ) == false ) {
						// The mission no longer fits the current level, so this slot needs a new
						// pick and a new save.
						slotScoutMissionData = null;
						shouldCleanSave = true;
					}
				}else {
					//See if there is a saved mission.
					int missionIndex = GameSaveController.Get().GetInt( GetAvailableScoutMissionIndexSaveKey(i), -1 );
					// A saved -1 means the slot was never filled, so a new pick follows below.
					if ( missionIndex.IsValidIndex() ) {
						slotScoutMissionData = _ScoutMissions[missionIndex];
					}//Else => There is no mission saved at this level slot yet.

					shouldCleanSave = true;
				}

				// A saved or kept offer that is now running in a slot cannot be offered again.
				if ( slotScoutMissionData != null && _OngoingScoutMissions.FindIndex( d => d._ScoutMissionData == slotScoutMissionData ).IsValidIndex() ) {
					//Clean available mission data because it is already ongoing...
					slotScoutMissionData = null;
				}

				if ( slotScoutMissionData == null ) {
					if ( shouldChangeSaveFile ) {
						_AvailableScoutMissions[i] = null;
					}

					// The list entry is set to null first so the old mission does not count
					// against the quotas or the duplicate check while picking.
					List<ScoutMissionData> possibleMissions = GetPossibleAvailableScoutMissions();
					if ( possibleMissions == null || possibleMissions.Count == 0 ) { //There are not enough missions!
						Debug.LogError( TAG + "There is not enough missions to be listed in available mission!" );
					}else {
						slotScoutMissionData = possibleMissions[UnityEngine.Random.Range(0, possibleMissions.Count)];
						shouldCleanSave = true;
					}

				}

				//Save
				if ( shouldCleanSave || !shouldChangeSaveFile ) {
					// When no mission could be picked, IndexOf of null gives -1 here and -1 is
					// saved. On first fill the save always happens, and Insert at i appends
					// because the list holds exactly i entries at that point.
					int missionIndex = GetScoutMissionIndex(slotScoutMissionData);
					GameSaveController.Get().SetInt( GetAvailableScoutMissionIndexSaveKey( i ), missionIndex );
					if( shouldChangeSaveFile ) {
						_AvailableScoutMissions[i] = slotScoutMissionData;

					}else {
						_AvailableScoutMissions.Insert( i, slotScoutMissionData );

					}
				}
			}
			// Brings the list to the current total, so offers beyond a smaller quota are not kept.
			_AvailableScoutMissions.SetSize( availableMissionCount );
		}

		/// <summary>
		/// Adds slots from save data until the list matches the current slot count; existing slots
		/// keep their in-memory state.
		/// </summary>
		void UpdateOngoingScoutMissionsList() {
			int ongoingMissionCount = GetOngoingScoutMissionSlotCount();
			// Each pass builds the slot at the current end of the list, so slotIndex equals the
			// new entry's index.
			while ( _OngoingScoutMissions.Count < ongoingMissionCount ) {
				int slotIndex = _OngoingScoutMissions.Count;
				OngoingScoutMissionData ongoingScoutMissionData = new OngoingScoutMissionData();

				int missionIndex = GameSaveController.Get().GetInt( GetOngoingMissionIndexSaveKey( slotIndex ), -1 );
				ongoingScoutMissionData._ScoutMissionData = missionIndex.IsValidIndex() ? _ScoutMissions[missionIndex] : null;
				ongoingScoutMissionData._ScrapyardLevel = GameSaveController.Get().GetInt( GetOngoingMissionScrapyardLevelSaveKey( slotIndex ), -1 );

				ongoingScoutMissionData._Timer = new GameDataTimer();
				// slotIndex is declared inside the loop body, so each handler keeps its own slot
				// index.
				ongoingScoutMissionData._Timer._OnReachZeroOnce += (timer) => {
					OnOngoingScoutMissionFinished( slotIndex );
				};
				ongoingScoutMissionData._Timer.Load( GameSaveController.Get(), GetOngoingMissionTimerSaveKey( slotIndex ) );

				// Fills in Random as the default and then overwrites each position with its saved
				// reward, so a slot that was never saved reads as unrevealed.
				ongoingScoutMissionData.ResetRewards();
				for ( int i=0; i<ongoingScoutMissionData._Rewards.Length; i++ ) {
					ongoingScoutMissionData._Rewards[i] = (ScoutMissionRewardType)GameSaveController.Get().GetInt( GetOngoingMissionRewardSaveKey( slotIndex, i ), (int)ongoingScoutMissionData._Rewards[i] );
				}
				
				_OngoingScoutMissions.Insert( slotIndex, ongoingScoutMissionData );

			}
			// Brings the list to exactly the slot count, which also covers a drop in slot count.
			_OngoingScoutMissions.SetSize( ongoingMissionCount );
		}

		/// <summary>
		/// Raised once by a slot timer reaching zero; it only notifies listeners and does not
		/// collect.
		/// </summary>
		void OnOngoingScoutMissionFinished( int slotIndex ) {
			if( CanCollectRewardsFromMission(slotIndex) ) {
				if ( _OnScoutMissionFinished != null ) {
					_OnScoutMissionFinished( slotIndex );
				}
			}
		}
		
		/// <summary>
		/// The save files store pool positions, so reordering _ScoutMissions changes which mission
		/// a save points to. Null or an unknown entry gives -1.
		/// </summary>
		int GetScoutMissionIndex( ScoutMissionData scoutMissionData ) { return _ScoutMissions.IndexOf( scoutMissionData ); }



		/// <summary>
		/// With the defaults 1 and 10, a 1-minute mission is short, a 5-minute one is medium and a
		/// 30-minute one is long.
		/// </summary>
		MissionDurationType CalcMissionDurationType( int missionDuration ) {
			if( missionDuration <= _ThresholdTimeForShortScoutMission ) {
				return MissionDurationType.Short;
			}else if( missionDuration <= _ThresholdTimeForMediumScoutMission ) {
				return MissionDurationType.Medium;
			}else {
				return MissionDurationType.Long;
			}
		}

		MissionDurationType CalcMissionDurationType( ScoutMissionData missionData ) {
			return CalcMissionDurationType( missionData._MissionDuration );
		}

		/// <summary>
		/// Counts offered missions of one duration class, skipping null offer slots.
		/// </summary>
		int CalcAvailableMissionCountOfType( MissionDurationType missionDurationType ) {
			return _AvailableScoutMissions.CalculateCount( m => {
				return m != null && this.CalcMissionDurationType(m) == missionDurationType;
			} );
		}

		/// <summary>
		/// Returns pool missions whose level range contains the current building level and that
		/// pass the optional filter; a null filter accepts all of them.
		/// </summary>
		List<ScoutMissionData> GetUnlockedScoutMissions(Predicate<ScoutMissionData> scoutMissionValidator) {
			List<ScoutMissionData> result = new List<ScoutMissionData>();
			for ( int i=0; i<_ScoutMissions.Count; i++ ) {
				var missionData = _ScoutMissions[i];
				if ( missionData._LevelRangeToUnlock.IsIn( BuildingLevel ) ) {
					if ( scoutMissionValidator == null || scoutMissionValidator(missionData) ) {
						result.Add( _ScoutMissions[i] );
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Candidates for an empty offer slot are unlocked missions that are neither ongoing nor
		/// already offered.
		/// </summary>
		List<ScoutMissionData> GetPossibleAvailableScoutMissions() {
			int maxShortMissionCount = CurrentBuildingData._AvailableShortMissionCount;
			int maxMediumMissionCount = CurrentBuildingData._AvailableMediumMissionCount;
			int maxLongMissionCount = CurrentBuildingData._AvailableLongMissionCount;
			int currentShortMissionCount = CalcAvailableMissionCountOfType( MissionDurationType.Short );
			int currentMediumMissionCount = CalcAvailableMissionCountOfType( MissionDurationType.Medium );
			int currentLongMissionCount = CalcAvailableMissionCountOfType( MissionDurationType.Long );
			bool canSelectShortMission = currentShortMissionCount < maxShortMissionCount;
			bool canSelectMediumMission = currentMediumMissionCount < maxMediumMissionCount;
			bool canSelectLongMission = currentLongMissionCount < maxLongMissionCount;
			
			// The first pass also keeps to the duration quotas. For example, with a quota of 2
			// short, 1 medium and 0 long and 2 short already offered, only medium missions
			// qualify.
			List<ScoutMissionData> result = GetUnlockedScoutMissions(
				m => !IsMissionOngoing(m) 
				&& !_AvailableScoutMissions.Contains(m) 
				&& (
					( CalcMissionDurationType(m) == MissionDurationType.Short && canSelectShortMission )
					|| ( CalcMissionDurationType(m) == MissionDurationType.Medium && canSelectMediumMission )
					|| ( CalcMissionDurationType(m) == MissionDurationType.Long
					&& canSelectLongMission ) 
				)
			);

			//Second Priority - conditions above allows no missions to be available - so release restrictions...
			if ( result.Count == 0 
			) {
				// If the quotas rule out every candidate, any unlocked mission that is neither
				// ongoing nor already offered is accepted, regardless of duration.
				result = GetUnlockedScoutMissions(
					m => !IsMissionOngoing(m) 
					&& !_AvailableScoutMissions.Contains(m)
				);
            }

			return result;
		}

		/// <summary>
		/// Each key embeds the slot index into its template through Format_; the reward key also
		/// embeds the reward position.
		/// </summary>
		string GetAvailableScoutMissionIndexSaveKey ( int availableMissionSlotIndex ) { 
			return _AvailableScoutMissionIndexSaveKeyBase.Format_( availableMissionSlotIndex );
		}

		string GetOngoingMissionTimerSaveKey ( int ongoingMissionSlotIndex ) {
			return _OngoingMissionTimerSaveKeyBase.Format_( ongoingMissionSlotIndex );
		}

		string GetOngoingMissionIndexSaveKey ( int ongoingMissionSlotIndex ) {
			return _OngoingMissionIndexSaveKeyBase.Format_( ongoingMissionSlotIndex );
		}

		string GetOngoingMissionScrapyardLevelSaveKey ( int ongoingMissionSlotIndex ) {
			return _OngoingMissionScrapyardLevelSaveKeyBase.Format_( ongoingMissionSlotIndex );
		}
		
		string GetOngoingMissionRewardSaveKey ( int ongoingMissionSlotIndex, int rewardIndex ) {
			return _OngoingMissionRewardSaveKeyBase.Format_( ongoingMissionSlotIndex, rewardIndex );
		}
		

		/// <summary>
		/// Preview amount at the current building level, for missions not yet started.
		/// </summary>
		public int CalcScoutMissionRewardValue( ScoutMissionRewardType rewardType, ScoutMissionData scoutMissionData ) {
			return CalcScoutMissionRewardValue( rewardType, this.BuildingLevel, scoutMissionData );
		}

		/// <summary>
		/// Returns 0 unless the slot is occupied and the type appears either in the mission's
		/// template rewards or in the slot's rewards. The amount uses the level saved when the
		/// mission started.
		/// </summary>
		public int CalcScoutMissionRewardValueForOngoingMission( ScoutMissionRewardType rewardType, int ongiongMissionSlot ) {
			int result = 0;
			if( IsOngoingScoutMissionOnSlot(ongiongMissionSlot) ) {
				OngoingScoutMissionData ongoingMissionData = _OngoingScoutMissions[ongiongMissionSlot];
				var missionData = GetOngoingScoutMissionData(ongiongMissionSlot);
				if( missionData.GetRewards().IndexOf( rewardType ).IsValidIndex() || ( ongoingMissionData._Rewards != null && ongoingMissionData._Rewards.IndexOf( rewardType ).IsValidIndex() ) ) {
					int level = _OngoingScoutMissions[ongiongMissionSlot]._ScrapyardLevel;
					result = CalcScoutMissionRewardValue( rewardType, level, missionData );
				}
			}
			return result;
		}

		/// <summary>
		/// Per-hour amounts scale by mission length, so with 60 minutes per hour a 30-minute
		/// mission at 100 coins per hour gives 50 coins. Spin tickets are a flat 1, and None or
		/// Random gives 0.
		/// </summary>
		int CalcScoutMissionRewardValue( ScoutMissionRewardType rewardType, int scrapyardBuildingLevel, ScoutMissionData scoutMissionData ) {
			BuildingLevelData buildingLevelData = GetBuildingLevelData( scrapyardBuildingLevel ); //Can't! not available-level data may be for higher level of scrapyard than current. src: Level5 -> 20mins, Level4 -> none so can't use current level!
			
			int result = 0;
			float perHourMekRewardValue = 0f; // Direct amount for 1 Hour (not for missionData._MissionDuration).
			switch( rewardType ) {
				//Nothing
				case ScoutMissionRewardType.None: break;

				//Reward improves by level in a complication way.
				//In case we are gonna implement multiple reward values, this shall be
				//added into data json. For version 1.0 [in a one reward + one value]
				//approach is good enough.
				case ScoutMissionRewardType.SpinTicked:
				result = 1;
				break;

				//Reward improves by level in a complication way. But all other proportional to time:
				case ScoutMissionRewardType.Diamonds:
					perHourMekRewardValue = buildingLevelData._HardCurrencyMissionRewardPerHour;
				break;

				//Currencies:
				case ScoutMissionRewardType.Coins:
					perHourMekRewardValue = buildingLevelData._SoftCurrencyMissionRewardPerHour._Coins;
				break;
				
				case ScoutMissionRewardType.Scrap:
					perHourMekRewardValue = buildingLevelData._SoftCurrencyMissionRewardPerHour._Resources;
				break;

				default:
					Debug.LogError( TAG + "Calculation of reward \"{0}\" is not implemented!".Format_( rewardType ) );
				break;
			}

			// A per-hour value of zero or below leaves the result at its earlier value, so spin
			// tickets keep their 1.
			if( perHourMekRewardValue > 0 ) {
				result = Mathf.RoundToInt( scoutMissionData.MissionDurationMins / (float)TimeAttribute.kMinutesPerHour * perHourMekRewardValue );
			}

			return result;
		}

		/// <summary>
		/// Reveals Random rewards before totalling, so the total matches what the player is shown.
		/// An empty reward comes back while the timer has not finished.
		/// </summary>
		ScoutMissionReward CalculateScoutMissionReward( int ongoingScoutMissionSlot ) {
			ScoutMissionReward reward = new ScoutMissionReward();
			if ( CanCollectRewardsFromMission(ongoingScoutMissionSlot) ) {
				RevealRandomRewards( ongoingScoutMissionSlot );//In case it is not already revealed
				ScoutMissionData ongoingMissionData = _OngoingScoutMissions[ongoingScoutMissionSlot]._ScoutMissionData;
				int scrapyardBuildingLevel = _OngoingScoutMissions[ongoingScoutMissionSlot]._ScrapyardLevel;
				ScoutMissionRewardType[] rewardTypes = GetOngoingMissionRevealedRewardTypes( ongoingScoutMissionSlot );
				for ( int i=0; i<rewardTypes.Length; i++ ) {
					SumMissionRewards( reward, rewardTypes[i], scrapyardBuildingLevel, ongoingMissionData );
				}
			}
			return reward;
		}
		
		/// <summary>
		/// Only the soft and hard currency parts of the reward are credited here.
		/// </summary>
		void AddRewardToUser( ScoutMissionReward reward ) {
			var playerDataHandler = GameData.Get().PlayerDataHandler;
			playerDataHandler.AddSoftCurrency( reward._SoftCurrency );
			playerDataHandler.AddHardCurrency( reward._HardCurrency );
		}

		/// <summary>
		/// Adds one reward type's amount into the matching total. Types that come to zero are
		/// skipped.
		/// </summary>
		void SumMissionRewards( ScoutMissionReward totalReward, ScoutMissionRewardType addedRewardType, int scrapyardBuildingLevel, ScoutMissionData scoutMissionData ) {
			if( addedRewardType == ScoutMissionRewardType.Random ) {
				Debug.LogError("ASSERT"); //Must be removed at Collect() stage!
			}
			int addedValue = CalcScoutMissionRewardValue( addedRewardType, scrapyardBuildingLevel, scoutMissionData );
			if ( addedValue > 0 ) {
				switch( addedRewardType ) {
					case ScoutMissionRewardType.SpinTicked:
						totalReward._SpinTickets += addedValue;
					break;
					case ScoutMissionRewardType.Diamonds:
						totalReward._HardCurrency += addedValue;
					break;
					case ScoutMissionRewardType.Coins:
						totalReward._SoftCurrency._Coins += addedValue;
					break;
					case ScoutMissionRewardType.Scrap:
						totalReward._SoftCurrency._Resources += addedValue;
					break;

					default:
						Debug.LogError( TAG + "Adding reward \"{0}\" to total reward is not implemented!".Format_( addedRewardType ) );
					break;
				}
			}
		}

		/// <summary>
		/// Resolves each Random position once, using the probability weights of the level saved
		/// with the slot, and saves the result. Later calls return at once, so reopening the reward
		/// view does not reroll.
		/// </summary>
		void RevealRandomRewards( int ongoingScoutMissionSlot ) {
			OngoingScoutMissionData ongoingMissionData = _OngoingScoutMissions[ongoingScoutMissionSlot];

			if ( !ongoingMissionData.AreRandomRevardsRevealed() ) {
				if ( GetOngoingScoutMissionData(ongoingScoutMissionSlot) == null ) {
					Debug.LogError("ASSERT");
				}
				// Template positions that are not Random are copied as they are, so fixed rewards
				// keep their places.
				var missionDataRewards = GetOngoingScoutMissionData(ongoingScoutMissionSlot).GetRewards();
				for ( int i = 0; i < missionDataRewards.Length; i++ ) {
					if ( missionDataRewards[i] == ScoutMissionRewardType.Random ) {
						ongoingMissionData._Rewards[i] = GetRandomRewardType( ongoingMissionData._ScrapyardLevel );
					}else {
						ongoingMissionData._Rewards[i] = missionDataRewards[i];
					}
				}

				//Save.
				for ( int i=0; i<ongoingMissionData._Rewards.Length; i++ ) {
					GameSaveController.Get().SetInt( GetOngoingMissionRewardSaveKey( ongoingScoutMissionSlot, i ), (int)ongoingMissionData._Rewards[i] );
				}
				// The reward array is shared between the copy and the list entry, but the struct
				// is stored back so the list matches the copy.
				_OngoingScoutMissions[ongoingScoutMissionSlot] = ongoingMissionData;
			}
		}

		/// <summary>
		/// Uses the weights of the given level's row, not the current level's row.
		/// </summary>
		ScoutMissionRewardType GetRandomRewardType ( int scrapyardBuildingLevel ) {
			BuildingLevelData buildingLevelData = GetBuildingLevelData( scrapyardBuildingLevel );
			return GetRandomRewardType( buildingLevelData._ScoutMissionRewardProbability );
		}

		/// <summary>
		/// Weighted pick over the four reward types. When all weights are zero the result is None.
		/// </summary>
		ScoutMissionRewardType GetRandomRewardType( ScoutMissionRewardProbability probability ) {
			ScoutMissionRewardType result = ScoutMissionRewardType.None;

			Dictionary<ScoutMissionRewardType, float> dict = new Dictionary<ScoutMissionRewardType, float>();
			dict[ScoutMissionRewardType.SpinTicked] = probability._SpinTicket;
			dict[ScoutMissionRewardType.Diamonds] = probability._Diamonds; 
			dict[ScoutMissionRewardType.Coins] = probability._Coins; 
			dict[ScoutMissionRewardType.Scrap] = probability._Scrap;
			
			// With weights 1, 1, 0 and 2 the total is 4, and the random draw falls in [0, 4].
			float totalProbaility = 0;
			foreach( KeyValuePair<ScoutMissionRewardType, float> rewardProbability in dict ) {
				totalProbaility += rewardProbability.Value;
			}
			if( totalProbaility > 0 ) {
				float randomValue = UnityEngine.Random.Range( 0, totalProbaility );
				foreach( KeyValuePair<ScoutMissionRewardType, float> rewardProbability in dict ) {
					// Zero-weight types are never chosen. The draw is reduced by each skipped
					// weight, so each type's chance is its weight divided by the total.
					if( ( Mathf.Approximately( rewardProbability.Value, 0f ) == false )
					    &&  (randomValue <= rewardProbability.Value )
					   ) {
						result = rewardProbability.Key;
						break;
					}
					randomValue -= rewardProbability.Value;
				}
			}
			return result;
		}

		public delegate void OnScoutCountsChangedDelegate( int availableScoutsCount, int allScoutsCount );
		public delegate void OnScoutMissionClearedDelegate( int ongoingMissionSlotIndex );
		public delegate void OnScoutMissionFinishedDelegate( int ongoingMissionSlotIndex );
		public delegate void OnScoutMissionStartedDelegate( int ongoingMissionSlotIndex );

		#endregion //Missions


		#region Generated soft currencies

		public delegate void OnResourceGenerationFinished();

		/// <summary>
		/// One indicator config per soft currency type, indexed by the numeric value of
		/// SoftCurrencyType.
		/// </summary>
		[SerializeField]
		[EnumBasedArray(typeof(SoftCurrencyType))]
		ShortTermNumberIndicator.NumberConfigList _CollectedIndicatorConfig = new ShortTermNumberIndicator.NumberConfigList();

		[SerializeField] GUIPropertiesConfig _GUIPropertiesConfig;

		/// <summary>
		/// Runs for one full fill period. Its progress, added to the stored amount, gives the
		/// collectable amount.
		/// </summary>
		GameDataTimer _GeneratedSoftCurrencyTimer;
		/// <summary>
		/// Amount carried over from before the current timer started, from an upgrade snapshot or
		/// from what a capped collection could not credit.
		/// </summary>
		SoftCurrency _GeneratedSoftCurrencyStored;
		/// <summary>
		/// Threshold that collection must reach, derived in
		/// UpdateLevelBasedValuesForGeneratedSoftCurrency.
		/// </summary>
		SoftCurrency _MinSoftCurrencyToDisplay;

		/// <summary>
		/// True once the current amount is at least the threshold in the way IsLessOrEqual compares
		/// them.
		/// </summary>
		public bool CanCollectGeneratedResources() {
			return _MinSoftCurrencyToDisplay.IsLessOrEqual( CalcCurrentlyGeneratedResources() );
		}

		/// <summary>
		/// True once the amount has reached the level maximum exactly, which the clamped formula
		/// gives after a full fill period.
		/// </summary>
		public bool IsGeneratingResourcesCompleted() {
			return CalcCurrentlyGeneratedResources().IsEqual( CurrentBuildingData._MaxGeneratedSoftCurrency );
		}

		/// <summary>
		/// Elapsed share of the fill time, clamped to 0..1, times the maximum, plus the stored
		/// amount, then capped by Min with the maximum. For example, 900 of 3600 seconds with a
		/// 400-coin maximum and 50 stored gives 50 + 100 = 150.
		/// </summary>
		public SoftCurrency CalcCurrentlyGeneratedResources() {
			float timeRatio = Mathf.Clamp01( CalcGeneratingResourcesTimeSecs()/CurrentBuildingData.TimeToFillGeneratedResourcesSecs );
			return CurrentBuildingData._MaxGeneratedSoftCurrency.Min( _GeneratedSoftCurrencyStored + ( CurrentBuildingData._MaxGeneratedSoftCurrency * timeRatio ) );
		}

		/// <summary>
		/// softCurrencyIndicators needs at least two transforms, since entries 0 and 1 are read for
		/// text placement.
		/// </summary>
		public void CollectGeneratedResources( List<Transform> softCurrencyIndicators ) {
			if ( CanCollectGeneratedResources() ) {
				SoftCurrency collectableSoftCurrency = CalcCurrentlyGeneratedResources();
				var playerDataHandler = GameData.Get().PlayerDataHandler;
				// The returned amount is what gets animated and displayed, and a zero return
				// triggers the capacity warning, so it is treated as the amount actually credited.
				SoftCurrency remainingSoftCurrency = playerDataHandler.AddSoftCurrency( collectableSoftCurrency ); //Should not be more than collectable.

				//Start new timer.
				_GeneratedSoftCurrencyStored = collectableSoftCurrency - remainingSoftCurrency; 
				// The part that could not be credited stays stored for the next period. For
				// example, 150 collectable with 100 credited leaves 50 stored, and a new
				// full-length timer starts.
				_GeneratedSoftCurrencyStored.Save( _GeneratedSoftCurrencyStoredSaveKey );
				_GeneratedSoftCurrencyTimer.StartTimer(CurrentBuildingData.TimeToFillGeneratedResourcesSecs);
				_GeneratedSoftCurrencyTimer.Save( GameSaveController.Get(), _GeneratedSoftCurrencyTimerSaveKey );

				GainedCurrencyAnimScreen.Get().AnimateSoftCurrency( remainingSoftCurrency, softCurrencyIndicators );

				//Display text as scrap/coin icon overlaps the ones on the top.
				ShortTermNumberIndicatorScreen indicatorScreen = ShortTermNumberIndicatorScreen.Get();
				// One position per soft currency type, read by the type index in the loop below.
				Vector2[] softCurrencyTextPositions = indicatorScreen.CalcPositionsToAvoidOverlaps( softCurrencyIndicators[0], softCurrencyIndicators[1] );
				for ( int i=0; i<SoftCurrency.Count; i++ ) {
					int diff = (int)remainingSoftCurrency[(SoftCurrencyType)i];
					if( diff != 0 ) {
						indicatorScreen.DisplayValue(
							diff,
							_CollectedIndicatorConfig[i],
							softCurrencyTextPositions[i]
						);
					}
				}

				// Warns only when something was collectable but none of it could be credited.
				if( remainingSoftCurrency.IsEqual( SoftCurrency._Zero ) && !collectableSoftCurrency.IsEqual( SoftCurrency._Zero ) ) {
					SimpleMessagePopup.Get().ShowWarning( Localisation.Get().GetString("CURRENCY_MAXIMUM_CAPACITY_REACHED") );
				}
			}


		}
		
		/// <summary>
		/// Per-hour rate at the current level.
		/// </summary>
		public SoftCurrency CalcGeneratedResourcesPerHour() {
			return CalcGeneratedResourcesPerHour(BuildingLevel);
		}

		/// <summary>
		/// Scales the level maximum to one hour. A 30-minute fill gives a ratio of 0.5, so the
		/// maximum is doubled.
		/// </summary>
		public SoftCurrency CalcGeneratedResourcesPerHour(int level) {
			SoftCurrency generatedResources = GetBuildingLevelData(level)._MaxGeneratedSoftCurrency;
			float ratioTimerToHour = GetBuildingLevelData(level).TimeToFillGeneratedResourcesSecs / (float)( TimeAttribute.kSecondsPerMinute * TimeAttribute.kMinutesPerHour ); 

			return generatedResources * ( 1/ratioTimerToHour );
		}

		/// <summary>
		/// Seconds elapsed in the current fill, taken from the remaining time. A stopped timer
		/// counts as zero elapsed.
		/// </summary>
		float CalcGeneratingResourcesTimeSecs() {
			float passedTimeSecs = 0;
			if ( _GeneratedSoftCurrencyTimer.IsRunning ) {
				// For example, a 3600-second fill with 2700 seconds left gives 900 elapsed; the
				// Max keeps the result from going negative.
				float remainingTime = _GeneratedSoftCurrencyTimer.CalcRemainingSeconds();
				//Timer may end before timer states it is ended because of update interval.
				passedTimeSecs = Mathf.Max( 0, CurrentBuildingData.TimeToFillGeneratedResourcesSecs - remainingTime );
			}
			return passedTimeSecs;
		}
		
		/// <summary>
		/// Restores the stored amount and the timer from save data, and hooks up the finish
		/// handlers.
		/// </summary>
		void InitializeGeneratedSoftCurrency() {
			_GeneratedSoftCurrencyStored.Load( _GeneratedSoftCurrencyStoredSaveKey );

			_GeneratedSoftCurrencyTimer = new GameDataTimer();
			_GeneratedSoftCurrencyTimer.Load( GameSaveController.Get(), _GeneratedSoftCurrencyTimerSaveKey );
			_GeneratedSoftCurrencyTimer._OnReachZero += GeneratedSoftCurrencyTimerFinished;
			_GeneratedSoftCurrencyTimer._OnReachZeroOnce += GeneratedSoftCurrencyTimerFinishedOnce;
		}

		/// <summary>
		/// Notifies listeners when the fill timer reaches zero.
		/// </summary>
		void GeneratedSoftCurrencyTimerFinishedOnce( GameDataTimer timer ) {
			if( _OnResourceGenerationFinished != null ) {
				_OnResourceGenerationFinished();
			}
		}

		/// <summary>
		/// Restarts generation whenever the building is built and no fill timer is running, for
		/// example right after an upgrade stopped it.
		/// </summary>
		void UpdateLevelBasedValuesForGeneratedSoftCurrency() {
			if ( !_GeneratedSoftCurrencyTimer.IsTimerRunning() && IsBuildingBuilt == true ) {
				_GeneratedSoftCurrencyTimer.StartTimer(CurrentBuildingData.TimeToFillGeneratedResourcesSecs);
				_GeneratedSoftCurrencyTimer.Save( GameSaveController.Get(), _GeneratedSoftCurrencyTimerSaveKey );
			}

			if ( IsBuildingBuilt ) {
				// The threshold is the share of the maximum built up in the display seconds, for
				// example 60 of 3600 seconds gives one sixtieth of the maximum.
				_MinSoftCurrencyToDisplay = CurrentBuildingData._MaxGeneratedSoftCurrency * ( _ResourceGeneratorTimeToDisplayIconSecs / (float)CurrentBuildingData.TimeToFillGeneratedResourcesSecs );
			}else {
				_MinSoftCurrencyToDisplay = SoftCurrency._Zero;
			}
		}
		
		/// <summary>
		/// Captures the amount generated so far, stops the timer and saves both. The next level
		/// update then starts a fresh timer at the new level's rate on top of the stored amount.
		/// </summary>
		void OnBeforeBuildingUpgrade_GeneratedSoftCurrency() {
			_GeneratedSoftCurrencyStored = IsBuildingBuilt == false ? SoftCurrency._Zero : CalcCurrentlyGeneratedResources(); //There are some cases where no upgrade is initializes but value is set atill; e.g. on server API error - 0-stored-init but un-set level-1 leads to unwanted changes of price stroed.
			_GeneratedSoftCurrencyTimer.StopTimer();

			//Save.
			_GeneratedSoftCurrencyStored.Save( _GeneratedSoftCurrencyStoredSaveKey );
			_GeneratedSoftCurrencyTimer.Save( GameSaveController.Get(), _GeneratedSoftCurrencyTimerSaveKey );
		}

		void GeneratedSoftCurrencyTimerFinished( GameDataTimer timer ) {
			//Nothing for now.
		}

		#endregion //Generated resources



		#region UI
		/// <summary>
		/// Inspector-set display configs for the per-hour values, the upgrade values and the slot
		/// comparisons below.
		/// </summary>
		[Serializable]
		struct GUIPropertiesConfig {
			[SerializeField] public BuildingGUIProperty.Config _GeneratedCoinsPerHour;
			[SerializeField] public BuildingGUIProperty.Config _GeneratedScrapPerHour;
			[SerializeField] public BuildingUpgradeGUIProperty.Config _UpgradeGeneratedCoinsPerHour;
			[SerializeField] public BuildingUpgradeGUIProperty.Config _UpgradeGeneratedScrapPerHour;
			[SerializeField] public BuildingUpgradeGUIProperty.Config _UpgradeAvailableScoutsCount;
			[SerializeField] public BuildingUpgradeGUIProperty.Config _UpgradeMissionSlotsCount;
		}

		/// <summary>
		/// Adds the per-hour coin and scrap output for the given level after the base properties.
		/// </summary>
		public override IEnumerable<BuildingGUIProperty> GetGUIProperties( int level ) {
			foreach ( var p in base.GetGUIProperties( level ) ) {
				yield return p;
			}

			SoftCurrency generatedSoftCurrencyPerHour = CalcGeneratedResourcesPerHour(level);
			yield return new BuildingGUIProperty( generatedSoftCurrencyPerHour._Coins, _GUIPropertiesConfig._GeneratedCoinsPerHour );
			yield return new BuildingGUIProperty( generatedSoftCurrencyPerHour._Resources, _GUIPropertiesConfig._GeneratedScrapPerHour );
		}

		/// <summary>
		/// For each value it reports the previous, current and top-level figures. At the minimum
		/// level the previous figures are zero or come from a default row.
		/// </summary>
		public override IEnumerable<BuildingUpgradeGUIProperty> GetUpgradeGUIProperties (int level) {
			BuildingUpgradeGUIProperty upgradeProperty = new BuildingUpgradeGUIProperty();

			SoftCurrency prevGeneratedSC = level == BuildingDataHandlerBase._MinBuildingLevel ? SoftCurrency._Zero : CalcGeneratedResourcesPerHour(level - 1);
			SoftCurrency currGeneratedSC = CalcGeneratedResourcesPerHour(level);
			SoftCurrency maxGeneratedSC = CalcGeneratedResourcesPerHour(MaxBuildingLevel);
			BuildingLevelData prevLevelData = level == BuildingDataHandlerBase._MinBuildingLevel ? new BuildingLevelData() : GetBuildingLevelData(level - 1);
			BuildingLevelData currLevelData = GetBuildingLevelData(level);
			BuildingLevelData maxLevelData = GetBuildingLevelData(MaxBuildingLevel);
			
			upgradeProperty._Configuration = _GUIPropertiesConfig._UpgradeGeneratedCoinsPerHour;
			upgradeProperty._PreviousLevelBaseValue = prevGeneratedSC._Coins;
			upgradeProperty._CurrentLevelBaseValue = currGeneratedSC._Coins;
			upgradeProperty._MaxLevelBaseValue = maxGeneratedSC._Coins;
			yield return upgradeProperty;

			upgradeProperty._Configuration = _GUIPropertiesConfig._UpgradeGeneratedScrapPerHour;
			upgradeProperty._PreviousLevelBaseValue = prevGeneratedSC._Resources;
			upgradeProperty._CurrentLevelBaseValue = currGeneratedSC._Resources;
			upgradeProperty._MaxLevelBaseValue = maxGeneratedSC._Resources;
			yield return upgradeProperty;

			upgradeProperty._Configuration = _GUIPropertiesConfig._UpgradeAvailableScoutsCount;
			upgradeProperty._PreviousLevelBaseValue = prevLevelData._AvailableScoutsCount;
			upgradeProperty._CurrentLevelBaseValue = currLevelData._AvailableScoutsCount;
			upgradeProperty._MaxLevelBaseValue = maxLevelData._AvailableScoutsCount;
			yield return upgradeProperty;

			upgradeProperty._Configuration = _GUIPropertiesConfig._UpgradeMissionSlotsCount;
			// Slot counts come from the slot handler rather than directly from the level rows.
			upgradeProperty._PreviousLevelBaseValue = (level==_MinBuildingLevel) ? 0 : (_OngoingMisionsSlotDataHandler.GetSlotsCountForLevel(level - 1));
			upgradeProperty._CurrentLevelBaseValue = _OngoingMisionsSlotDataHandler.GetSlotsCountForLevel(level);
			upgradeProperty._MaxLevelBaseValue = _OngoingMisionsSlotDataHandler.GetSlotsCountForLevel(MaxBuildingLevel);
			yield return upgradeProperty;

			foreach ( var p in base.GetUpgradeGUIProperties( level ) ) {
				yield return p;
			}
		}

		#endregion //UI
	}
}
