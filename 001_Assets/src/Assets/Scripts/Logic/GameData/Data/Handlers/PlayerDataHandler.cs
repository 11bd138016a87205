/*
 * Keeps the player's persistent state (name, experience and level, victory points, coins and
 * resources with their caps and protected share, and hard currency) next to the tuning data that
 * drives it: start values, the level table, rename costs and price and conversion tables.
 * Initialize loads each value from GameSaveController, then gathers every experience source in
 * GameData and derives the level from their summed experience. Every state change is written back
 * to the save controller, then announced through a delegate that receives the new value before the
 * old one. Soft currency caps are rebuilt from start values, vault and headquarters storage
 * whenever the player level or either building's level changes, which can clamp the current
 * amounts and fire currency events.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Our
{
  /// <summary>
  /// With opt-in member serialization, Newtonsoft writes only members marked JsonProperty, so the
  /// trade configs and the profile picture handler travel only through Unity serialization.
  /// </summary>
  [JsonObject( MemberSerialization.OptIn )]
  public class PlayerDataHandler : GameDataHandlerBase
  {
    public delegate void OnUserNameChangedDelegate( string newUserName );
    public delegate void OnLevelChangedDelegate( int newLevel, int oldLevel );
    public delegate void OnExperienceChangedDelegate( int newExperience, int oldExperience, int newLevel, int oldLevel );
    public delegate void OnVictoryPointsChangedDelegate( int newVictoryPoints, int oldVictoryPoints );
    public delegate void OnSoftCurrencyChangedDelegate( SoftCurrency newCurrencyValue, SoftCurrency oldCurrencyValue );
    public delegate void OnLimitlessCurrencyChangedDelegate( int newCurrencyValue, int oldCurrencyValue );
    public delegate void OnLimitedCurrencyChangedDelegate( int newCurrencyValue, int oldCurrencyValue, int newMaxCurrencyValue, int oldMaxCurrencyValue );
    public delegate bool PurchaseItemForHardCurrencyDelegate();

    private const string TAG = "PlayerDataConfiguration: ";

    /// <summary>
    /// Read in InitializeExperienceAndLevel with _MinLevel as the default, so on a clean save level
    /// 1 counts as already rewarded and the first pending reward is for level 2.
    /// </summary>
    public const string _LastReceivedRewardsLevelSaveKey = "PlayerData/LastReceivedRewardsLevel";

    /// <summary>
    /// This class only writes this key: once at initialization and again on every experience
    /// change.
    /// </summary>
    public const string _PlayerLevelSaveKey = "CommanderLevel";

    public const string _PlayerNameSaveKey = "PlayerOnlineName";
    /// <summary>
    /// Incremented once per accepted rename in SetUserName; GetUserNameChangeCost uses it as an
    /// index into _PlayerRenameCostData.
    /// </summary>
    public const string _PlayerNameChangeCountSaveKey = "PlayerOnlineNameChangeCount";


    /// <summary>
    /// Supplies the fallback amounts when the save has no currency keys, and the base soft currency
    /// caps that UpdateSoftCurrency starts from.
    /// </summary>
    [JsonProperty][TooltipAttribute( "Values at start of the game (clean save)." )][SerializeField]public StartValues _StartValues;


    [Tooltip( "Defines the rewards the player receives for playing the game." )]
    [JsonProperty]
    [SerializeField]
    public GrattitudeReward _GrattitudeReward;

    [JsonProperty][SerializeField]protected MissionRewards _MissionRewards;

    /// <summary>
    /// Entry i describes level i + 1, so the list's count is MaxLevel. FindLevelForExperience walks
    /// it upward and stops at the first threshold it cannot reach, so thresholds are expected to
    /// rise with the level.
    /// </summary>
    [JsonProperty]
    [SerializeField]
    public List<LevelData> _LevelData;

    [JsonProperty]
    [SerializeField]
    [Tooltip( "Maximal number of simultaneous building upgrades. If the value is zero, it's unlimited." )]
    [Range( 0, 20 )]
    public int _MaxSimultaneousBuildingUpgradesCount;

    /// <summary>
    /// Indexed per SoftCurrencyType in CalcSoftCurrencyToHardCurrency; each component is converted
    /// separately and the results are summed.
    /// </summary>
    [TableEditor.RowDataContainer]
    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAs( "_SoftCurrencyTradeConfig" )]
    protected SoftCurrencyTradeConfig _SoftCurrencyToHardCurrencyTradeConfig;

    /// <summary>
    /// Converts a remaining time in seconds into a hard currency price in CalcTimeToHardCurrency.
    /// </summary>
    [TableEditor.RowDataContainer]
    [SerializeField]
    protected CurrencyConversionData _TimeToHardCurrencyTradeConfig;

    /// <summary>
    /// A separate table from _TimeToHardCurrencyTradeConfig, used only by
    /// CalcCreationTimeToHardCurrency.
    /// </summary>
    [TableEditor.RowDataContainer]
    [SerializeField]
    protected CurrencyConversionData _CreationTimeToHardCurrencyTradeConfig;

    /// <summary>
    /// The constructor does not create this object, and FindNextOpponentPriceCoins dereferences it
    /// and its multiplier list directly.
    /// </summary>
    [JsonProperty]
    [SerializeField]
    protected FindNextOpponentPriceData _FindNextOpponentPriceData;

    /// <summary>
    /// Element i is the price of the (i + 1)th rename; once the player has renamed more often than
    /// there are entries, the last entry is reused.
    /// </summary>
    [JsonProperty]
    [SerializeField]
    public List<int> _PlayerRenameCostData;

    [JsonProperty]
    [SerializeField]
    protected int _DefenseEditorSafeZoneCellsCount;

    [JsonProperty]
    [SerializeField]
    protected float _CommandPointsReplenishRate;


    [JsonProperty]
    [SerializeField]
    protected int _OpponentDefensesEvaluationTimeSeconds;

    [JsonProperty]
    [SerializeField]
    protected int _DefenseBattleTimeSeconds;

    [JsonProperty]
    [SerializeField]
    protected int _DefenseEvaluationHardCurrencyPrice;

    /// <summary>
    /// Raised by SetUserName after the server request and the local save, so subscribers can read
    /// the new name through GetUserName.
    /// </summary>
    public OnUserNameChangedDelegate _OnUserNameChanged;

    // Level changed event. Note: this event will not be called during an experience change without level change.
    public OnLevelChangedDelegate _OnLevelChanged;

    // Experience changed event.
    public OnExperienceChangedDelegate _OnExperienceChanged;

    // Victory points changed event.
    public OnVictoryPointsChangedDelegate _OnVictoryPointsChanged;

    // Current soft currency event.
    public OnSoftCurrencyChangedDelegate _OnSoftCurrencyChanged;

    // Max soft currency event.
    public OnSoftCurrencyChangedDelegate _OnMaxSoftCurrencyChanged;

    // Player coins changed event(current and max).
    public OnLimitlessCurrencyChangedDelegate _OnCoinsChanged;

    // Player resrouces changed event(current and max).
    public OnLimitedCurrencyChangedDelegate _OnResourcesChanged;

    // Player hard currency changed event(game logic reacts on the change).
    public OnLimitlessCurrencyChangedDelegate _OnHardCurrencyChanged;

    /// <summary>
    /// Only Unity-serialized; exposed read-only through CommanderProfilePictureHandler.
    /// </summary>
    [SerializeField]
    protected CommanderProfilePicture _CommanderProfilePictureHandler;

    public CommanderProfilePicture CommanderProfilePictureHandler { get { return _CommanderProfilePictureHandler; } }

    /// <summary>
    /// Defaults here are what remains if deserialization does not overwrite them. _Level starts at
    /// _MinLevel so Level is valid before Initialize runs, and _ExperienceSources must exist
    /// because InitializeExperienceSources only clears it.
    /// </summary>
    public PlayerDataHandler()
    {
      _Level = _MinLevel;

      _ExperienceSources = new List<IExperienceSource>();

      _StartValues = new StartValues();
      _GrattitudeReward = new GrattitudeReward();

      _LevelData = new List<LevelData>();
      _MaxSimultaneousBuildingUpgradesCount = 1;

      _SoftCurrencyToHardCurrencyTradeConfig = new SoftCurrencyTradeConfig();

      _PlayerRenameCostData = new List<int>();

      _DefenseEditorSafeZoneCellsCount = 4; //must be even!
      _CommandPointsReplenishRate      = 0.25f;

      _OpponentDefensesEvaluationTimeSeconds   = 30;
      _DefenseBattleTimeSeconds                = 180;
      _DefenseEvaluationHardCurrencyPrice      = 1;
    }

    public override string GameDataTypeID { get { return "PlayerData"; } }

    // Save dictionary holding the values.
    private GameSaveController SaveData { get { return GameSaveController.Get(); } }

    /// <summary>
    /// Soft currency is loaded before experience, so the UpdateLevelBasedValues call at the end of
    /// InitializeExperienceAndLevel clamps amounts that are already loaded. base.Initialize runs
    /// only after all player state is in place. None of these steps raises a change event.
    /// </summary>
    public override void Initialize()
    {
      InitializeSoftCurrency();
      InitializeHardCurrency();
      Initialize_VictoryPoints();
      InitializeExperienceAndLevel();

      base.Initialize();
    }

    /// <summary>
    /// Returns "Commander" when no name has been saved yet.
    /// </summary>
    public string GetUserName()
    {
      string result = SaveData.GetString( _PlayerNameSaveKey, "Commander" );
      return result;
    }

    /// <summary>
    /// Charges nothing itself; any rename price from GetUserNameChangeCost has to be taken by the
    /// caller. The order is server request, local save, counter increment, then event. An unchanged
    /// name returns early, so it neither counts as a rename nor notifies subscribers.
    /// </summary>
    public void SetUserName( string name )
    {
      string oldName = GetUserName();
      if( name == oldName )
      {
        Debug.Log( TAG +"The new name is the same as current name. Skipping." );
        return;
      }

      // Request name change on the server.
      Cloud.Get().SetUserName( name );

      // Save the new userName.
      SaveData.SetString( _PlayerNameSaveKey, name );

      int oldNameChangeCount = GetUserNameChangeCount();
      SaveData.SetInt( _PlayerNameChangeCountSaveKey, oldNameChangeCount + 1 );

      // Notify all interested subscribers that the value has changed.
      if( _OnUserNameChanged != null )
      {
        _OnUserNameChanged( name );
      }
    }

    public int GetUserNameChangeCount()
    {
      int result = SaveData.GetInt( _PlayerNameChangeCountSaveKey, 0 );
      return result;
    }

    /// <summary>
    /// Example with costs [0, 50, 100]: change count 0 gives index 0 and cost 0, count 1 gives 50,
    /// count 5 gives index min(5, 2) = 2 and cost 100. An empty list makes renames free.
    /// </summary>
    public int GetUserNameChangeCost()
    {
      if( _PlayerRenameCostData.Count < 1 )
      {
        return 0;
      }

      int changeCount = GetUserNameChangeCount();
      int index = Mathf.Min( changeCount, _PlayerRenameCostData.Count - 1 );
      return _PlayerRenameCostData[index];
    }

    /// <summary>
    /// The soft currency caps are the only values here that depend on the player level; called at
    /// initialization and after each level change.
    /// </summary>
    void UpdateLevelBasedValues()
    {
      UpdateSoftCurrency();
    }

    // Supported maximal player level.
    public int MaxLevel { get { return _LevelData.Count; } }

    // Supported minimal player level.
    public const int _MinLevel = 1;

    // Current player level handler.
    private int _Level;
    public int Level { get { return _Level; } }

    // Current player experience.
    public int Experience { get; private set; }

    public int DefenseEvaluationHardCurrencyPrice { get { return _DefenseEvaluationHardCurrencyPrice; } }

    /// <summary>
    /// Picks the entry with the largest _MinLevel that does not exceed playerLevel, because that
    /// entry has the smallest non-negative difference; list order does not matter, and on equal
    /// _MinLevel values the earlier entry wins through the strict comparison. With no qualifying
    /// entry the multiplier stays 1. Example: base 10, entries {1: x1, 10: x2}, level 12 gives
    /// differences 11 and 2, so multiplier 2 and a price of 10 * 2 * 12 = 240.
    /// </summary>
    public int FindNextOpponentPriceCoins( int playerLevel )
    {
      int multiplier = 1;
      int minLevelDiff = int.MaxValue;
      for( int i=0; i< _FindNextOpponentPriceData._LevelMultipliers.Count; ++i )
      {
        int levelDiff = playerLevel - _FindNextOpponentPriceData._LevelMultipliers[ i ]._MinLevel;
        if( _FindNextOpponentPriceData._LevelMultipliers[ i ]._MinLevel <= playerLevel
          && levelDiff < minLevelDiff )
        {
          minLevelDiff = levelDiff;
          multiplier = _FindNextOpponentPriceData._LevelMultipliers[ i ]._Multiplier;
        }
      }

      return _FindNextOpponentPriceData._BaseValue * multiplier * playerLevel;
    }

    /// <summary>
    /// Same price computed for the player's current level.
    /// </summary>
    public int NextOpponentPriceCoins { get { return FindNextOpponentPriceCoins( Level ); } }

    public int OpponentDefensesEvaluationTimeSeconds { get { return _OpponentDefensesEvaluationTimeSeconds; } }
    public int DefenseBattleTimeSeconds { get { return _DefenseBattleTimeSeconds; } }

    public float CommandPointsReplenishRate { get { return _CommandPointsReplenishRate; } }

    public int DefenseEditorSafeZoneCellsCount { get { return _DefenseEditorSafeZoneCellsCount; } }

    /// <summary>
    /// Raises the experience total through the same handler the experience sources use, so level
    /// and events update at once; null is passed because that handler ignores its argument.
    /// InitializeExperienceSources resets this extra amount to zero.
    /// </summary>
    public void AddDebugExperience( int exp )
    {
      _DebugExperience += exp;
      OnExperienceSourceChanged( null );
    }

    // Last level player has received rewards for.
    public int LastReceivedRewardsLevel { get; private set; }

    public MissionRewards GetMissionRewards { get { return _MissionRewards; } }

    /// <summary>
    /// Compares with the literal 1, the same value as _MinLevel.
    /// </summary>
    public bool IsFirstLevel( int level ) { return 1 == level; }
    /// <summary>
    /// Depends on the size of _LevelData, so it changes if the table is resized.
    /// </summary>
    public bool IsLastLevel( int level ) { return MaxLevel == level; }

    public LevelData GetCurrentLevelData()
    {
      return GetLevelData( Level );
    }

    /// <summary>
    /// Levels are 1-based; a level outside 1..MaxLevel makes the List indexer throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public LevelData GetLevelData( int level )
    {
      return _LevelData[ level - 1 ];
    }

    // Finds the level that corresponds to the experience specified in the startLevel's bounds.
    public int FindLevelForExperience( int experience, int startLevel )
    {
      // The start level is clamped into the table first, so an out-of-range start level still
      // gives a valid search start.
      startLevel = Mathf.Clamp( startLevel, _MinLevel, MaxLevel );
      int result = startLevel;

      // Climbs only upward from startLevel while the next level's threshold is reached. Example
      // with thresholds [0, 100, 250] and 180 experience from level 1: level 2 needs 100, which is
      // reached, and level 3 needs 250, which is not, so the result is 2. The result is never
      // below startLevel, so when the current level is passed a drop in experience keeps that
      // level.
      while( !IsLastLevel( result ) &&
              GetLevelData( result + 1 )._RequiredExperiences <= experience )
      {
        ++result;
      }

      return result;
    }

    /// <summary>
    /// Searches from the lowest level, so the result depends on the experience alone.
    /// </summary>
    public int FindLevelForExperience( int experience )
    {
      return FindLevelForExperience( experience, _MinLevel );
    }

    // Gets the experience bounds for the given level.
    public void GetLevelExperienceRange( int level, out int minExperience, out int maxExperience )
    {
      // The last level has no next threshold, so it reports the span from the previous level's
      // threshold to its own. With thresholds [0, 100, 250] at level 3, that is 100..250, the same
      // range level 2 reports; level 1 gives 0..100.
      if( IsLastLevel( level ) )
      {
        minExperience = GetLevelData( level - 1 )._RequiredExperiences;
        maxExperience = GetLevelData( level )._RequiredExperiences;
      }
      else
      {
        minExperience = GetLevelData( level )._RequiredExperiences;
        maxExperience = GetLevelData( level + 1 )._RequiredExperiences;
      }
    }

    public void GetCurrentLevelExperienceRange( out int minExperience, out int maxExperience )
    {
      GetLevelExperienceRange( Level, out minExperience, out maxExperience );
    }

    /// <summary>
    /// Several levels can be pending at once after a multi-level jump; each
    /// GivePendingRewardForLevel call clears one of them.
    /// </summary>
    public bool IsPendingRewardForLevel()
    {
      return LastReceivedRewardsLevel < Level;
    }

    /// <summary>
    /// Returns the reward of the level right after the last rewarded one; meaningful only while
    /// IsPendingRewardForLevel is true.
    /// </summary>
    public LevelUpReward GetPendingRewardForLevel()
    {
      return GetLevelData( LastReceivedRewardsLevel + 1 )._LevelUpReward;
    }

    /// <summary>
    /// Returns the first building handler whose level-1 data requires exactly the next unrewarded
    /// commander level; the loop condition stops at the first match. Returns null when no reward is
    /// pending or no building is unlocked at that level.
    /// </summary>
    public BuildingDataHandlerBase FindPendingUnlockedBuildingRewardForLevel()
    {
      BuildingDataHandlerBase result = null;
      if( IsPendingRewardForLevel() )
      {
        GameData gameData = GameData.Get();

        // search all buildings
        for( int i = 0; null == result && i < gameData.GetBuildingDataHandlersCount(); ++i )
        {
          BuildingDataHandlerBase buildingDataHandler = gameData.GetBuildingDataHandler( i );

          // The building is unlocked by next player level.
          bool isUnlockedBuilding = buildingDataHandler.GetBuildingLevelDataBase( 1 )._RequiredCommanderLevel == LastReceivedRewardsLevel + 1;
          if( isUnlockedBuilding )
          {
            result = buildingDataHandler;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Grants one level's hard currency, then advances and saves the rewarded level; does nothing
    /// when no reward is pending. Going through AddHardCurrency also plays the sound and logs the
    /// acquisition.
    /// </summary>
    public void GivePendingRewardForLevel()
    {
      if( IsPendingRewardForLevel() )
      {
        AddHardCurrency( GetPendingRewardForLevel()._HardCurrency );
        ++LastReceivedRewardsLevel;

        SaveData.SetInt( _LastReceivedRewardsLevelSaveKey, LastReceivedRewardsLevel );
      }
    }

    /// <summary>
    /// Sources must be gathered before CalculateExperience sums them. The level is searched from
    /// _MinLevel here, not from the previous level as in UpdateExperience, and no experience or
    /// level event is raised.
    /// </summary>
    private void InitializeExperienceAndLevel()
    {
      // Init experience sources.
      InitializeExperienceSources();

      LastReceivedRewardsLevel = SaveData.GetInt( _LastReceivedRewardsLevelSaveKey, _MinLevel );

      // Calc player experience.
      Experience = CalculateExperience();
      _Level = FindLevelForExperience( Experience );

      GameSaveController.Get().SetInt( _PlayerLevelSaveKey, _Level );

      UpdateLevelBasedValues();
    }

    /// <summary>
    /// Running this again is harmless: the list and the debug experience are reset, and the
    /// unsubscribe before each subscribe keeps every handler attached once. Arsenal commander
    /// abilities are added as separate sources after every handler in AllDataHandlers that
    /// implements IExperienceSource.
    /// </summary>
    private void InitializeExperienceSources()
    {
      _ExperienceSources.Clear();
      _DebugExperience = 0;

      GameData gameData = GameData.Get();

      foreach( var kvp in gameData.AllDataHandlers )
      {
        IExperienceSource experienceSource = kvp.Value as IExperienceSource;
        if( null != experienceSource )
        {
          _ExperienceSources.Add( experienceSource );

          // Make sure we subscribe for the events only once.
          experienceSource.OnExperienceSourceChanged -= OnExperienceSourceChanged;
          experienceSource.OnExperienceSourceChanged += OnExperienceSourceChanged;
        }
      }

      // Handle arsenal special case that has two experience sources (itself + abilities).
      ArsenalBuildingDataHandler arsenalDataHandler = gameData.ArsenalBuildingDataHandler;
      for( int i=0; i< arsenalDataHandler.GetCommanderAbilityHandlerCount(); ++i )
      {
        IExperienceSource experienceSource = arsenalDataHandler.GetCommanderAbilityHandler( i );
        _ExperienceSources.Add( experienceSource );

        // Make sure we subscribe for the events only once.
        experienceSource.OnExperienceSourceChanged -= OnExperienceSourceChanged;
        experienceSource.OnExperienceSourceChanged += OnExperienceSourceChanged;
      }
    }

    // Aggregates the experience from all experience sources in the game.
    private int CalculateExperience()
    {
      // Starts from the debug amount, so AddDebugExperience raises the total on top of what the
      // sources report.
      int newExperience = _DebugExperience;

      _ExperienceSources.ForEach( e =>
      {
        newExperience += e.CalcCurrentExperience();
      } );

      return newExperience;
    }

    /// <summary>
    /// The changed source is ignored; any change triggers a full recount of all sources.
    /// </summary>
    private void OnExperienceSourceChanged( IExperienceSource experienceSource )
    {
      UpdateExperience();
    }

    // Recalculates player expreiance and raises event when it changes.
    private void UpdateExperience()
    {
      int newExperience = CalculateExperience();

      // Check if the experience changed at all.
      if( newExperience != Experience )
      {
        // The old experience and level are captured before assignment so that the events can
        // report both.
        int oldExperience = Experience;

        int oldLevel = Level;
        int newLevel = FindLevelForExperience( newExperience, oldLevel ); // search level for experience only upwards

        Experience = newExperience;
        _Level = newLevel;

        // The new level is saved before any subscriber runs.
        GameSaveController.Get().SetInt( _PlayerLevelSaveKey, _Level );

        // The experience event fires on every change, even without a level change; the level event
        // and the cap update follow only when the level changed.
        if( null != _OnExperienceChanged )
        {
          _OnExperienceChanged( newExperience, oldExperience,
                                newLevel, oldLevel );
        }

        if( newLevel != oldLevel )
        {
          if( null != _OnLevelChanged )
          {
            _OnLevelChanged( newLevel, oldLevel );
          }

          // Runs after the level listeners, and the rebuilt caps can clamp current amounts and
          // raise currency events of their own.
          UpdateLevelBasedValues();
        }
      }
    }

    /// <summary>
    /// Extra experience from AddDebugExperience; it is not saved and is reset to zero in
    /// InitializeExperienceSources.
    /// </summary>
    private int _DebugExperience;
    private List<IExperienceSource> _ExperienceSources;

    #region Victory Points.
    // Player victory points.
    public int VictoryPoints { get; private set; }

    /// <summary>
    /// The result stays within 0..9999. Example: 9990 + 20 becomes 9999; at 0, a delta of -5 stays
    /// 0, which counts as no change, so nothing is saved and no event fires.
    /// </summary>
    public void UpdateVictoryPoints( int delta )
    {
      var oldVictoryPoints = VictoryPoints;
      var newVictoryPoints = Mathf.Clamp( VictoryPoints + delta, 0, 9999 );

      if( oldVictoryPoints != newVictoryPoints )
      {
        VictoryPoints = newVictoryPoints;

        GameSaveController.Get().SetInt( _VictoryPointsSaveKey, VictoryPoints );

        if( null != _OnVictoryPointsChanged )
        {
          _OnVictoryPointsChanged( newVictoryPoints, oldVictoryPoints );
        }
      }
    }

    private void Initialize_VictoryPoints()
    {
      // Loaded without raising _OnVictoryPointsChanged.
      VictoryPoints = GameSaveController.Get().GetInt( _VictoryPointsSaveKey, 0 );
    }

    private const string _VictoryPointsSaveKey = "PlayerData/VictoryPoints";
    #endregion

    /// <summary>
    /// Both soft and hard parts must be affordable; CalcMissingCurrency reports the shortfall of
    /// each part separately.
    /// </summary>
    public bool CanSpendCurrency( CurrencyValues currency )
    {
      return CanSpendSoftCurrency( currency._SoftCurrency )
             && CanSpendHardCurrency( currency._HardCurrency );
    }

    public CurrencyValues CalcMissingCurrency( CurrencyValues currencyCost )
    {
      return new CurrencyValues
      {
        _SoftCurrency = CalcMissingSoftCurrency( currencyCost._SoftCurrency ),
        _HardCurrency = CalcMissingHardCurrency( currencyCost._HardCurrency )
      };
    }

    /// <summary>
    /// Negative amounts become zero, so adding or spending a negative amount behaves like adding or
    /// spending nothing.
    /// </summary>
    static int ValidateCurrencyValue( int value )
    {
      return Mathf.Max( 0, value );
    }

    /// <summary>
    /// Floors the new value at 0 and caps it at maxValue only when maxValue is positive, then
    /// reports whether it still differs from the current value. Example: current 80, new 130, max
    /// 100 gives 100, which is a change; current 100 with the same inputs gives 100 and no change,
    /// so callers skip the save and the events.
    /// </summary>
    static bool ValidateCurrencyValueUpdate( int currentValue, ref int newValue, int maxValue )
    {
      newValue = ValidateCurrencyValue( newValue );

      // Check if the max range should be respected(0 value is unlimited).
      if( 0 < maxValue )
      {
        newValue = Mathf.Min( newValue, maxValue );
      }

      bool hasValueChanged = newValue != currentValue;
      return hasValueChanged;
    }

    /// <summary>
    /// Floors the new cap at 0 and clamps the current amount into it. Unlike
    /// ValidateCurrencyValueUpdate, a cap of 0 is not treated as unlimited here: the amount is
    /// clamped to 0. Reports a change if either the amount or the cap moved.
    /// </summary>
    static bool ValidateSoftCurrencyMaxValueUpdate( int currentValue, out int newValue, int currentMaxValue, ref int newMaxValue )
    {
      newMaxValue = Mathf.Max( 0, newMaxValue );
      newValue = Mathf.Clamp( currentValue, 0, newMaxValue );

      bool hasValueChanged = ( currentValue != newValue ) || ( currentMaxValue != newMaxValue );
      return hasValueChanged;
    }

    /// <summary>
    /// Applies the single-value check to every SoftCurrencyType from 0 to Count - 1 through the
    /// SoftCurrency indexer, writing clamped amounts into newSCValues and clamped caps back through
    /// the ref argument. Returns true if any one component changed.
    /// </summary>
    static bool ValidateSoftCurrencyMaxValueUpdate( SoftCurrency currentSCValues, out SoftCurrency newSCValues, SoftCurrency currentMaxSCValues, ref SoftCurrency newMaxSCValues )
    {
      bool hasValueChanged = false;

      newSCValues = new SoftCurrency();
      for( int i = 0; i < SoftCurrency.Count; ++i )
      {
        SoftCurrencyType softCurrencyType = (SoftCurrencyType)i;
        int newValue;
        int newMaxValue = newMaxSCValues[ softCurrencyType ];
        if( ValidateSoftCurrencyMaxValueUpdate( currentSCValues[ softCurrencyType ], out newValue, currentMaxSCValues[ softCurrencyType ], ref newMaxValue ) )
        {
          hasValueChanged = true;
        }

        newSCValues[ softCurrencyType ] = newValue;
        newMaxSCValues[ softCurrencyType ] = newMaxValue;
      }

      return hasValueChanged;
    }

    public SoftCurrency CurrentSoftCurrency { get; private set; }

    public SoftCurrency MaxSoftCurrency { get; private set; }

    /// <summary>
    /// Equals the current amounts multiplied by the vault's protection fraction, and zero while no
    /// vault is built; recomputed after every change to the current amounts.
    /// </summary>
    public SoftCurrency ProtectedSoftCurrency { get; private set; }

    public int Coins { get { return CurrentSoftCurrency._Coins; } }
    public int MaxCoins { get { return MaxSoftCurrency._Coins; } }
    public int Resources { get { return CurrentSoftCurrency._Resources; } }
    public int MaxResources { get { return MaxSoftCurrency._Resources; } }

    /// <summary>
    /// Returns what was really added after caps, not what was requested. Example: 90 coins with a
    /// cap of 100 and 30 added returns 10 coins in the difference.
    /// </summary>
    public SoftCurrency AddSoftCurrency( SoftCurrency softCurrency )
    {
      SoftCurrency diff = SoftCurrency._Zero;

      diff._Coins = AddCoins( softCurrency._Coins );
      diff._Resources = AddResources( softCurrency._Resources );

      return diff;
    }

    public int AddCoins( int coinsCount )
    {
      return SetCoins( Coins + ValidateCurrencyValue( coinsCount ) );
    }

    public bool CanSpendCoins( int coinsCount )
    {
      return ValidateCurrencyValue( coinsCount ) <= Coins;
    }

    /// <summary>
    /// When the amount is not affordable, it returns false and leaves coins, the save and events
    /// untouched.
    /// </summary>
    public bool SpendCoins( int coinsCount )
    {
      bool canSpendCoins = CanSpendCoins( coinsCount );
      if( canSpendCoins )
      {
        SetCoins( Coins - ValidateCurrencyValue( coinsCount ) );
      }

      return canSpendCoins;
    }

    public int AddResources( int resources )
    {
      return SetResources( Resources + ValidateCurrencyValue( resources ) );
    }

    public bool CanSpendResources( int resources )
    {
      return ValidateCurrencyValue( resources ) <= Resources;
    }

    public bool SpendResources( int resources )
    {
      bool canSpendResources = CanSpendResources( resources );
      if( canSpendResources )
      {
        SetResources( Resources - ValidateCurrencyValue( resources ) );
      }

      return canSpendResources;
    }

    public bool CanSpendSoftCurrency( SoftCurrency softCurrency )
    {
      bool canSpendSoftCurrency = CanSpendCoins( softCurrency._Coins )
                                 && CanSpendResources( softCurrency._Resources );

      return canSpendSoftCurrency;
    }

    /// <summary>
    /// Example: cap 100, current 70, 50 requested returns 30; a request below the free space is
    /// returned unchanged.
    /// </summary>
    public int ClampCoinsToAdd( int coinsToAdd )
    {
      int availableCoinsSpace;

      {
        SoftCurrency maxSoftCurrency = MaxSoftCurrency;
        availableCoinsSpace = maxSoftCurrency._Coins - CurrentSoftCurrency._Coins;
      }

      int clampedCoinsToAdd = Mathf.Min( availableCoinsSpace, coinsToAdd );
      return clampedCoinsToAdd;
    }

    /// <summary>
    /// Works like ClampCoinsToAdd, but on the resources component.
    /// </summary>
    public int ClampScrapsToAdd( int scrapsToAdd )
    {
      int availableResourceSpace;

      {
        SoftCurrency maxSoftCurrency = MaxSoftCurrency;
        availableResourceSpace = maxSoftCurrency._Resources - CurrentSoftCurrency._Resources;
      }

      int clampedScrapsToAdd = Mathf.Min( availableResourceSpace, scrapsToAdd );
      return clampedScrapsToAdd;
    }

    /// <summary>
    /// Example: a cost of 120 coins with 80 held gives 40 missing; with 150 held it gives 0.
    /// Resources are handled the same way.
    /// </summary>
    public SoftCurrency CalcMissingSoftCurrency( SoftCurrency softCurrencyCost )
    {
      SoftCurrency softCurrency = new SoftCurrency();

      softCurrency._Coins = Mathf.Max( 0, ValidateCurrencyValue( softCurrencyCost._Coins ) - Coins );
      softCurrency._Resources = Mathf.Max( 0, ValidateCurrencyValue( softCurrencyCost._Resources ) - Resources );

      return softCurrency;
    }

    /// <summary>
    /// Both parts are checked before either is deducted, so either both are spent or neither is;
    /// each deduction raises its own events.
    /// </summary>
    public bool SpendSoftCurrency( SoftCurrency softCurrency )
    {
      bool canSpendSoftCurrency = CanSpendSoftCurrency( softCurrency );
      if( canSpendSoftCurrency )
      {
        SpendCoins( softCurrency._Coins );
        SpendResources( softCurrency._Resources );
      }

      return canSpendSoftCurrency;
    }

    /// <summary>
    /// Subscribes with unsubscribe-then-subscribe so repeated initialization attaches each handler
    /// once. The loaded amounts are not clamped until UpdateSoftCurrency applies the caps.
    /// </summary>
    void InitializeSoftCurrency()
    {
      GameData gameData = GameData.Get();

      gameData.VaultBuildingDataHandler._OnBuildingLevelChanged -= OnVaultLevelChanged;
      gameData.VaultBuildingDataHandler._OnBuildingLevelChanged += OnVaultLevelChanged;

      gameData.HeadquartersBuildingDataHandler._OnBuildingLevelChanged -= OnHeadquartersLevelChanged;
      gameData.HeadquartersBuildingDataHandler._OnBuildingLevelChanged += OnHeadquartersLevelChanged;

      {
        SoftCurrency softCurrency = new SoftCurrency();

        softCurrency._Coins = SaveData.GetInt( _CoinsSaveKey, _StartValues._SoftCurrency._Coins );
        softCurrency._Resources = SaveData.GetInt( _ResourcesSaveKey, _StartValues._SoftCurrency._Resources );

        CurrentSoftCurrency = softCurrency;
      }

      UpdateSoftCurrency();
    }

    /// <summary>
    /// Caps are start max, plus vault storage if the vault is built, plus headquarters storage.
    /// Example: start 1000 coins, vault 500, headquarters 2000 gives a 3500 coin cap.
    /// </summary>
    void UpdateSoftCurrency()
    {
      SoftCurrency maxSoftCurrency = SoftCurrency._Zero;

      maxSoftCurrency += _StartValues._SoftCurrencyMax;

      VaultBuildingDataHandler vaultDataHandler = GameData.Get().VaultBuildingDataHandler;
      HeadquartersBuildingDataHandler headquartersDataHandler = GameData.Get().HeadquartersBuildingDataHandler;

      if( vaultDataHandler.IsBuildingBuilt )
      {
        maxSoftCurrency += vaultDataHandler.CurrentPlayerProperties._SoftCurrencyStorage;
      }

      maxSoftCurrency += headquartersDataHandler.CurrentPlayerProperties._SoftCurrencyStorage;

      UpdateProtectedSoftCurrency();
      SetMaxSoftCurrency( maxSoftCurrency );
    }

    void UpdateProtectedSoftCurrency()
    {
      SoftCurrencyFloat protectionPrecent = SoftCurrencyFloat._Zero;

      VaultBuildingDataHandler vaultDataHandler = GameData.Get().VaultBuildingDataHandler;
      if( vaultDataHandler.IsBuildingBuilt )
      {
        protectionPrecent = vaultDataHandler.CurrentPlayerProperties._SoftCurrencyProtection;
      }

      // The current amounts are converted to SoftCurrencyFloat, multiplied per component by the
      // protection fraction, and cast back to SoftCurrency.
      ProtectedSoftCurrency = (SoftCurrency)( (SoftCurrencyFloat)CurrentSoftCurrency * protectionPrecent );
    }

    /// <summary>
    /// Coins are set before resources, and each setter raises its own events.
    /// </summary>
    void SetSoftCurrency( SoftCurrency softCurrency )
    {
      SetCoins( softCurrency._Coins );
      SetResources( softCurrency._Resources );
    }

    // Returns the difference in current amount of coins.
    int SetCoins( int newCoins )
    {
      int diff = 0;

      // The order inside is: assign, save, recompute the protected share, then the coin event and
      // the combined soft currency event. The returned difference can be smaller than requested
      // because of the cap.
      if( ValidateCurrencyValueUpdate( Coins, ref newCoins, MaxCoins ) )
      {
        int oldCoins = Coins;
        SoftCurrency oldCurrentSoftCurrency = CurrentSoftCurrency;

        SoftCurrency newCurrentSoftCurrency = CurrentSoftCurrency;
        newCurrentSoftCurrency._Coins = newCoins;
        CurrentSoftCurrency = newCurrentSoftCurrency;

        SaveData.SetInt( _CoinsSaveKey, Coins );

        UpdateProtectedSoftCurrency();

        if( null != _OnCoinsChanged )
        {
          _OnCoinsChanged( newCoins, oldCoins );
        }

        if( null != _OnSoftCurrencyChanged )
        {
          _OnSoftCurrencyChanged( CurrentSoftCurrency, oldCurrentSoftCurrency );
        }

        diff = newCoins - oldCoins;
      }

      return diff;
    }

    // Returns the difference in current amount of resources.
    int SetResources( int newResources )
    {
      int diff = 0;

      if( ValidateCurrencyValueUpdate( Resources, ref newResources, MaxResources ) )
      {
        int oldResources = Resources;
        SoftCurrency oldCurrentSoftCurrency = CurrentSoftCurrency;

        SoftCurrency newCurrentSoftCurrency = CurrentSoftCurrency;
        newCurrentSoftCurrency._Resources = newResources;
        CurrentSoftCurrency = newCurrentSoftCurrency;

        SaveData.SetInt( _ResourcesSaveKey, Resources );

        UpdateProtectedSoftCurrency();

        if( null != _OnResourcesChanged )
        {
          // SetResources never changes the cap, so the same maximum is passed as both the new and
          // the old value.
          _OnResourcesChanged( newResources, oldResources, MaxResources, MaxResources );
        }

        if( null != _OnSoftCurrencyChanged )
        {
          _OnSoftCurrencyChanged( CurrentSoftCurrency, oldCurrentSoftCurrency );
        }

        diff = newResources - oldResources;
      }

      return diff;
    }

    /// <summary>
    /// If any amount or cap changed, both are assigned, both amounts are saved, and the protected
    /// share is recomputed. Each per-type event fires when its amount or cap moved; _OnCoinsChanged
    /// has no cap parameter, so a cap-only change reports equal new and old coins. The combined
    /// current and max events fire only when those values really differ.
    /// </summary>
    void SetMaxSoftCurrency( SoftCurrency newMaxSoftCurrency )
    {
      SoftCurrency newSoftCurrency;
      if( ValidateSoftCurrencyMaxValueUpdate( CurrentSoftCurrency, out newSoftCurrency, MaxSoftCurrency, ref newMaxSoftCurrency ) )
      {
        SoftCurrency oldCurrentSoftCurrency = CurrentSoftCurrency;
        SoftCurrency oldMaxSoftCurrency = MaxSoftCurrency;

        CurrentSoftCurrency = newSoftCurrency;
        MaxSoftCurrency = newMaxSoftCurrency;

        SaveData.SetInt( _CoinsSaveKey, Coins );
        SaveData.SetInt( _ResourcesSaveKey, Resources );

        UpdateProtectedSoftCurrency();

        // Currency event notifications.

        if( ( newSoftCurrency._Coins != oldCurrentSoftCurrency._Coins )
          || ( newMaxSoftCurrency._Coins != oldMaxSoftCurrency._Coins ) )
        {
          if( null != _OnCoinsChanged )
          {
            _OnCoinsChanged( newSoftCurrency._Coins, oldCurrentSoftCurrency._Coins );
          }
        }

        if( ( newSoftCurrency._Resources != oldCurrentSoftCurrency._Resources )
          || ( newMaxSoftCurrency._Resources != oldMaxSoftCurrency._Resources ) )
        {
          if( null != _OnResourcesChanged )
          {
            _OnResourcesChanged( newSoftCurrency._Resources, oldCurrentSoftCurrency._Resources,
                                 newMaxSoftCurrency._Resources, oldMaxSoftCurrency._Resources );
          }
        }

        if( !newSoftCurrency.IsEqual( oldCurrentSoftCurrency )
            && null != _OnSoftCurrencyChanged )
        {
          _OnSoftCurrencyChanged( newSoftCurrency, oldCurrentSoftCurrency );
        }

        if( !newMaxSoftCurrency.IsEqual( oldMaxSoftCurrency )
            && null != _OnMaxSoftCurrencyChanged )
        {
          _OnMaxSoftCurrencyChanged( newMaxSoftCurrency, oldMaxSoftCurrency );
        }
      }
    }

    /// <summary>
    /// Building and level arguments are ignored; any vault level change rebuilds all caps.
    /// </summary>
    void OnVaultLevelChanged( BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel )
    {
      UpdateSoftCurrency();
    }

    /// <summary>
    /// Same as the vault handler: any headquarters level change rebuilds the caps.
    /// </summary>
    void OnHeadquartersLevelChanged( BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel )
    {
      UpdateSoftCurrency();
    }

    #region Hard Currency
    public int HardCurrency { get; private set; }

    /// <summary>
    /// The sound plays for any non-zero amount. Hard currency has no cap because SetHardCurrency
    /// passes 0 as the maximum.
    /// </summary>
    public void AddHardCurrency( int hardCurrency )
    {
      if( 0 != hardCurrency ){
        TCSoundManager.Get().GuiAudioSource.PlayClip( "hardcurrency_acquired" );
      }

      SetHardCurrency( HardCurrency + ValidateCurrencyValue( hardCurrency ) );

      GameplayEventLogger.Get().SendHardCurrencyAcquired( hardCurrency );
    }

    public bool CanSpendHardCurrency( int hardCurrency )
    {
      return ValidateCurrencyValue( hardCurrency ) <= HardCurrency;
    }

    public int CalcMissingHardCurrency( int hardCurrencyCost )
    {
      return Mathf.Max( 0, ValidateCurrencyValue( hardCurrencyCost ) - HardCurrency );
    }

    /// <summary>
    /// The spent amount is sent to the event logger only after a successful deduction.
    /// </summary>
    public bool SpendHardCurrency( int hardCurrencyCost )
    {
      bool canSpendHardCurrency = CanSpendHardCurrency( hardCurrencyCost );
      if( canSpendHardCurrency )
      {
        SetHardCurrency( HardCurrency - ValidateCurrencyValue( hardCurrencyCost ) );
        if( GameplayEventLogger.Get() != null )
        {
          GameplayEventLogger.Get().SendHardCurrencySpent( hardCurrencyCost );
        }
      }

      return canSpendHardCurrency;
    }

    /// <summary>
    /// Opens the shop screen; this method does not change any currency.
    /// </summary>
    public void GoToHardCurrencyShop()
    {
      UI.ShopScreen.Get().OpenScreen();
    }

    void InitializeHardCurrency()
    {
      // Loaded without raising _OnHardCurrencyChanged.
      HardCurrency = SaveData.GetInt( _HardCurrencySaveKey, _StartValues._HardCurrency );
    }

    void SetHardCurrency( int newHardCurrency )
    {
      // A maximum of 0 means the value is only floored at 0, never capped.
      if( ValidateCurrencyValueUpdate( HardCurrency, ref newHardCurrency, 0 ) )
      {
        int oldHardCurrency = HardCurrency;
        HardCurrency = newHardCurrency;

        SaveData.SetInt( _HardCurrencySaveKey, HardCurrency );

        if( null != _OnHardCurrencyChanged )
        {
          _OnHardCurrencyChanged( newHardCurrency, oldHardCurrency );
        }
      }
    }

    // 0 value is unlimited
    public const int _UnlimitedCurrency = 0;

    public const string _CoinsSaveKey = "PlayerData/SoftCurrency";
    public const string _ResourcesSaveKey = "PlayerData/Resources";
    private const string _HardCurrencySaveKey = "PlayerData/HardCurrency";
    #endregion

    /// <summary>
    /// Each component is converted separately and the float sum is rounded once. Example: coins
    /// converting to 2.4 and resources to 1.3 give 3.7, rounded to 4.
    /// </summary>
    public int CalcSoftCurrencyToHardCurrency( SoftCurrency softCurrency )
    {
      float price = 0.0f;

      for( int i = 0; i < SoftCurrency.Count; ++i )
      {
        SoftCurrencyType softCurrencyType = (SoftCurrencyType)i;
        price += _SoftCurrencyToHardCurrencyTradeConfig[ softCurrencyType ].ConvertCurrency( softCurrency[ softCurrencyType ] );
      }

      return Mathf.RoundToInt( price );
    }

    /// <summary>
    /// Prices a remaining time in seconds through _TimeToHardCurrencyTradeConfig, rounded to a
    /// whole amount.
    /// </summary>
    public int CalcTimeToHardCurrency( float timeSecs )
    {
      return Mathf.RoundToInt( _TimeToHardCurrencyTradeConfig.ConvertCurrency( timeSecs ) );
    }

    /// <summary>
    /// Uses the creation-time table, which is kept separate from the one used by
    /// CalcTimeToHardCurrency.
    /// </summary>
    public int CalcCreationTimeToHardCurrency( float timeSecs )
    {
      return Mathf.RoundToInt( _CreationTimeToHardCurrencyTradeConfig.ConvertCurrency( timeSecs ) );
    }

    /// <summary>
    /// _SoftCurrency and _HardCurrency apply only when the save has no value; _SoftCurrencyMax is
    /// always part of the cap sum.
    /// </summary>
    [Serializable]
    public class StartValues
    {
      [JsonProperty][SerializeField]public int _HardCurrency;
      [JsonProperty]
      [SerializeField]
      public SoftCurrency _SoftCurrency = new SoftCurrency();
      [JsonProperty]
      [SerializeField]
      public SoftCurrency _SoftCurrencyMax = new SoftCurrency();
    }

    /// <summary>
    /// The default reward curve runs linearly from 1 at time 0 down to 0 at time 1.
    /// </summary>
    [Serializable]
    public class MissionRewards
    {
      [JsonProperty]
      [SerializeField]
      public AnimationCurve _VariableRewards = AnimationCurve.Linear( 0.0f, 1.0f, 1.0f, 0.0f );

      [JsonProperty][SerializeField]public float _EndlessXpPerHpKilledCoeficient = 1;
      [JsonProperty][SerializeField]public float _EndlessScPerHpKilledCoeficient = 1;
      [JsonProperty][SerializeField]public float _EndlessScorePerHpKilledCoeficient = 1;
    }

    /// <summary>
    /// The indexer returns null for any SoftCurrencyType other than Coins and Resources.
    /// </summary>
    [Serializable]
    protected class SoftCurrencyTradeConfig
    {

      [TableEditor.RowDataContainer]
      [SerializeField]
      [UnityEngine.Serialization.FormerlySerializedAs( "_Coins2" )]
      public CurrencyConversionData _Coins;

      [TableEditor.RowDataContainer]
      [SerializeField]
      [UnityEngine.Serialization.FormerlySerializedAs( "_Resources2" )]
      public CurrencyConversionData _Resources;

      public CurrencyConversionData this[ SoftCurrencyType softCurrencyType ]
      {
        get
        {
          CurrencyConversionData currencyConversionData = null;

          switch( softCurrencyType )
          {
            case SoftCurrencyType.Coins: currencyConversionData = _Coins; break;
            case SoftCurrencyType.Resources: currencyConversionData = _Resources; break;
          }

          return currencyConversionData;
        }
      }
    }

    /// <summary>
    /// _BaseValue is multiplied by the chosen level multiplier and by the player level in
    /// FindNextOpponentPriceCoins.
    /// </summary>
    [Serializable]
    protected class FindNextOpponentPriceData
    {
      [JsonProperty][SerializeField]public int _BaseValue = 10;

      [JsonProperty]
      [SerializeField]
      [Tooltip( "Default is 1. Multiplier changes beginning with the specified level." )]
      public List<LevelToMultiplierData> _LevelMultipliers;

      /// <summary>
      /// One entry per multiplier step: _Multiplier applies from _MinLevel upward, until an entry
      /// with a higher _MinLevel that the player has reached takes over.
      /// </summary>
      [Serializable]
      public class LevelToMultiplierData
      {
        [JsonProperty][SerializeField]public int _MinLevel = 1;
        [JsonProperty][SerializeField]public int _Multiplier = 1;
      }
    }

    [Serializable]
    public struct GrattitudeReward
    {
      [JsonProperty][SerializeField]public int _Coins;
      [JsonProperty][SerializeField]public int _Resources;
      [JsonProperty][SerializeField]public int _HardCurrency;
    }

    /// <summary>
    /// _RequiredExperiences is compared against the player's total summed experience, not the
    /// experience gained within the level.
    /// </summary>
    [Serializable]
    [TableEditorRowLevelDataAttribute]
    public struct LevelData
    {
      [TableEditor.IncrementedNumberColumn( TableEditor.IncrementedNumberColumnAttribute.ValueType.Relative )]
      [JsonProperty][SerializeField]public int _RequiredExperiences;

      [JsonProperty]
      [TableEditor.IncrementedNumberColumn]
      [SerializeField]
      public int _DefenseGridColumns;

      [JsonProperty]
      [TableEditor.ExpandColumn]
      [SerializeField]
      public LevelUpReward _LevelUpReward;
    }

    /// <summary>
    /// Its hard currency is granted through GivePendingRewardForLevel.
    /// </summary>
    [Serializable]
    public struct LevelUpReward
    {
      [JsonProperty][SerializeField]public int _HardCurrency;
    }
  }
}
