using UnityEngine;
using System.Collections.Generic;
using Our.UI;
using Quanolix.Utility;

namespace Our
{
    /// <summary>
    /// Central hub for all gameplay event logging, it implements the singleton pattern, so it is instance with the same logic
    /// on all scenes, and the data is preserved throughout the game.
    /// It is also responsible for handling which GameplayEventLoggerClients are enabled existing and keeping track of which
    /// specific GameplayEventLoggerClient is which and how to get it.
    /// </summary>
    public class GameplayEventLogger : MonoBehaviour
    {
        private const string TAG = "GameplayEventLogger: ";
        /// <summary>
        /// Prefix for every persisted counter key. Changing it makes all saved totals read as 0
        /// again.
        /// </summary>
        private const string _SaveStringRoot = "GameplayEventLogger/";

        // Static reference to the sole instance of the class.
        private static GameplayEventLogger _Instance = null;

        /// <summary>
        /// After each status pass, every client is in exactly one of these two lists, and only
        /// clients in the active list receive events.
        /// </summary>
        protected List<GameplayEventLoggerClient> _ActiveGameplayEventLoggerClients = new List<GameplayEventLoggerClient>();
        protected List<GameplayEventLoggerClient> _DisabledGameplayEventLoggerClients = new List<GameplayEventLoggerClient>();

        static GameplayEventLogger()
        {
        }

        /// <summary>
        /// Static accessor for the singleton.
        /// </summary>
        /// <returns>The <see cref="GameplayEventLogger"/>.</returns>
        public static GameplayEventLogger Get()
        {
            // Null until the first instance's Awake has run.
            return _Instance;
        }

        /// <summary>
        /// Gets the full string to which a mapping should be added for save data depending on an event string.
        /// </summary>
        /// <returns>The full string for the specific event.</returns>
        /// <param name="eventString">The generic event string.</param>
        protected string GetSaveStringFor(string eventString)
        {
            // For example, "GoldGained" becomes "GameplayEventLogger/GoldGained". These keys hold
            // persisted totals, so renaming an event string restarts that total from 0.
            return _SaveStringRoot + eventString;
        }

        #region INIT
        /// <summary>
        /// Early initialization, prepares the properties of the object and sets up the singleton.
        /// </summary>
        void Awake()
        {
            // Init singleton.
            if (_Instance == null)
            {
                // The first instance becomes the singleton and survives scene loads, so the
                // subscriptions below are made only once for the whole game.
                _Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                // A second copy, such as one arriving with a newly loaded scene, is removed at
                // once.
                Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
                DestroyImmediate(gameObject);
                // Returning here keeps the duplicate from collecting clients or subscribing a
                // second set of handlers, which would send every event twice.
                return;
            }

            InitializeGameplayClients();
            
            // App, GameData and AdsManager must already be available when this Awake runs, because
            // their Get results are used without a null check.
            App.Get().OnAppEnterBackground += SendAppStopped;
            GameData.Get().PlayerDataHandler._OnLevelChanged += SendPlayerLevelChanged;
            GameData.Get().ScrapyardDataHandler._OnScoutMissionStarted += OnScrapYardMissionStarted;
            GameData.Get().ScrapyardDataHandler._OnScoutMissionFinished += OnScrapMissionFinished;
            GameData.Get().CoverBuildingDataHandler._OnFinishedCreatingCover += OnFinishedCreatingCover;
            GameData.Get().HospitalDataHandler._OnSoldierFinishedHealing += OnSoldierFinishedHealing;
            GameData.Get().HospitalDataHandler.OnInstantHealByHC += OnInstantHealSoldier;
            GameData.Get().MissionDatabaseHandler._OnMissionStarsUpdated += OnSinglePlayerMissionStarsUpdated;
            GameData.Get().PlayerDataHandler._OnCoinsChanged += OnCoinsValueChanged;
            GameData.Get().PlayerDataHandler._OnResourcesChanged += OnScrapValueChanged;
            AdsManager.Get().OnViewingAdFinished += SendAdvertViewed;

            // Only soldier handlers present at this moment are subscribed. A handler added later
            // does not produce elite-status events through this logger.
            for(int i = 0; i < GameData.Get().GetSoldierDataHandlersCount(); ++i)
            {
                SoldierDataHandlerBase soldierDataHandler = GameData.Get().GetSoldierDataHandler(i);
                soldierDataHandler.SkillTree._OnEliteStatusUnlocked += SendEliteStatusPurchased;
            }

            // Only building handlers present at this moment are subscribed for level changes.
            for(int i = 0; i < GameData.Get().GetBuildingDataHandlersCount(); ++i)
            {
                BuildingDataHandlerBase buildingData = GameData.Get().GetBuildingDataHandler(i);
                buildingData._OnBuildingLevelChanged += OnBuildingLevelChanged;
            }
        }

        /// <summary>
        /// Occurs when the entire status of at least one of the gameplay event logger clients changes (enables/disables, gets destroyed).
        /// </summary>
        protected void OnGameplayEventLoggerClientStatusChanged()
        {
            int i = 0;

            // Walking backwards means RemoveAt never shifts an entry that has not been visited
            // yet, so no client is skipped.
            for(i = _DisabledGameplayEventLoggerClients.Count - 1; i >= 0; --i)
            {
                GameplayEventLoggerClient client = _DisabledGameplayEventLoggerClients[i];

                // LoggingEnabled is read again on every call, so each client alone decides whether
                // it is active.
                if(client.LoggingEnabled)
                {
                    // AddWithoutDuplicate stops a client from being listed twice if it is reported
                    // more than once.
                    _ActiveGameplayEventLoggerClients.AddWithoutDuplicate(client);
                    _DisabledGameplayEventLoggerClients.RemoveAt(i);
                }
            }

            // A client moved into the active list in the first pass is checked again here. Its
            // flag was just true, so it stays where it is. After both passes, every client sits in
            // exactly one list, matching its current flag.
            for(i = _ActiveGameplayEventLoggerClients.Count - 1; i >= 0; --i)
            {
                GameplayEventLoggerClient client = _ActiveGameplayEventLoggerClients[i];

                if(!client.LoggingEnabled)
                {
                    _DisabledGameplayEventLoggerClients.AddWithoutDuplicate(client);
                    _ActiveGameplayEventLoggerClients.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Initializes the gameplay event logger client.
        /// Searches for components implementing GameplayEventLoggerClient and adds them to a list of active clients (enabled clients) to which
        /// it sends data.
        /// Also records a callback to OnGameplayEventLoggerClientStatusChanged, so that it properly responds to cases when any of the currently
        /// active clients is disabled (the client decides when it is enabled/disabled, usually based on some external condition(s)).
        /// </summary>
        private void InitializeGameplayClients()
        {
            // Only components on this same GameObject are found, so clients elsewhere in the scene
            // are never used. The list is rebuilt from scratch, and every client starts out as
            // active until the pass below sorts them.
            _ActiveGameplayEventLoggerClients = new List<GameplayEventLoggerClient>(gameObject.GetComponents<GameplayEventLoggerClient>());

            // With no clients, every Send method iterates an empty list and sends nothing.
            if(_ActiveGameplayEventLoggerClients.Count < 1)
            {
                Debug.LogWarning(TAG + "No gameplay event logger clients found!");
            }

            foreach(GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
            {
                // All clients are subscribed, including those currently disabled, so a client that
                // enables itself later is moved into the active list.
                client._OnClientStatusChanged += OnGameplayEventLoggerClientStatusChanged;
            }

            // This sorts the newly found clients. Without it, disabled clients would receive
            // events until their first status change.
            OnGameplayEventLoggerClientStatusChanged();
        }

        /// <summary>
        /// Attempts to return a cached reference of GameplayEventLoggerClient to which events should be sent.
        /// The specific GameplayEventLoggerClient's class needs to be supplied as a template parameter, and then this function searches the currently active clients for
        /// such a component (has the definition of the entire class or one of its derived classes. This function can return null, if such component is not present on the
        /// scene's GameplayEventLogger, or it is disabled!).
        /// </summary>
        /// <returns>The event logger.</returns>
        /// <typeparam name="T">The specific sub-class of GameplayEventLoggerClient which the function should check.</typeparam>
        public GameplayEventLoggerClient GetEventLogger<T>() where T : GameplayEventLoggerClient
        {
            // Returns the first active match in component order, and subclasses of T also match.
            // The result is typed as the base class, so callers must cast it themselves.
            foreach(GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                if(logger is T)
                {
                    return logger;
                }
            }

            Debug.LogWarning(TAG + "Client is not available or disabled.");
            // Also returns null when a matching client exists but is currently disabled.
            return null;
        }
        #endregion
        
        #region LOGGING_EVENTS
        /// <summary>
        /// Occurs when the number of coins is changed (it can be either through spending or acquiring them).
        /// </summary>
        /// <param name="newCoinsValue">The new coins count.</param>
        /// <param name="oldCoinsValue">The old coins count.</param>
        protected void OnCoinsValueChanged(int newCoinsValue, int oldCoinsValue)
        {
            // Only gains are counted. Spending coins, or an unchanged value, sends no event and
            // leaves the saved total as it is.
            if (oldCoinsValue < newCoinsValue)
            {
                int coinsChange = newCoinsValue - oldCoinsValue;

                //The amount of gold we've gained so far
                string goldGainedSaveString = GetSaveStringFor("GoldGained");
                // The addition can wrap past int.MaxValue in C#'s default unchecked arithmetic,
                // which gives a negative total. The check below saturates it instead. For example,
                // a stored 2147483000 plus 1000 wraps negative and is saved as 2147483647. Once
                // saturated, every later gain wraps and saturates again, so the total stays at the
                // maximum.
                int totalGainedGold = GameSaveController.Get().GetInt(goldGainedSaveString, 0) + coinsChange;
                if(totalGainedGold < 0)
                {
                    totalGainedGold = int.MaxValue;
                }
                // The total is saved before clients are notified, so the value they receive
                // already includes this gain.
                GameSaveController.Get().SetInt(goldGainedSaveString, totalGainedGold);


                foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
                {
                    logger.SendGoldAcquired(coinsChange, totalGainedGold);
                }
            }
        }

        /// <summary>
        /// On scrap value changed.
        /// </summary>
        /// <param name="newScrapValue">New scrap value.</param>
        /// <param name="oldScrapValue">Old scrap value.</param>
        /// <param name="newMaxValue">New max value.</param>
        /// <param name="oldMaxValue">Old max value.</param>
        protected void OnScrapValueChanged(int newScrapValue, int oldScrapValue, int newMaxValue, int oldMaxValue)
        {
            // As with coins, only increases are counted, and the max values are ignored.
            if (oldScrapValue < newScrapValue)
            {
                int scrapChange = newScrapValue - oldScrapValue;


                //The amount of scrap we've gained so far
                string scrapGainedSaveString = GetSaveStringFor("ScrapGained");
                // Same wrap-and-saturate rule as the gold total.
                int totalGainedScrap = GameSaveController.Get().GetInt(scrapGainedSaveString, 0) + scrapChange;
                if(totalGainedScrap < 0)
                {
                    totalGainedScrap = int.MaxValue;
                }
                GameSaveController.Get().SetInt(scrapGainedSaveString, totalGainedScrap);


                foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
                {
                    logger.SendScrapAcquired(scrapChange, totalGainedScrap);
                }
            }
        }

        /// <summary>
        /// Called when a user finishes building a cover (causing the construct process to end).
        /// Covers have the same name, regardless of specific level.
        /// </summary>
        /// <param name="slotIndex">Slot index.</param>
        /// <param name="coverDataHandler">The cover which has been constructed.</param>
        protected void OnFinishedCreatingCover(int slotIndex, CoverDataHandlerBase coverDataHandler)
        {
            string allConstructedCoversSaveString = GetSaveStringFor("ConstructedCovers");
            // A missing key reads as 0, so the first construction reports 1. The count is stored
            // before clients are notified, so they see a value that includes this event.
            int timesConstructedCovers = GameSaveController.Get().GetInt(allConstructedCoversSaveString, 0) + 1;
            GameSaveController.Get().SetInt(allConstructedCoversSaveString, timesConstructedCovers);


            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendCoverConstructed(timesConstructedCovers, coverDataHandler.CoverName);
            }
        }

        /// <summary>
        /// Called when a building has finished upgrading.
        /// </summary>
        /// <param name="building">The <see cref="building"/> which has been upgraded.</param>
        /// <param name="newBuildingLevel">New <see cref="building"/> level.</param>
        /// <param name="oldBuildingLevel">Old <see cref="building"/> level.</param>
        protected void OnBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendBuildingUpgraded(building, newBuildingLevel, oldBuildingLevel);
            }
        }

        /// <summary>
        /// Callback occurring when the numbfer of collected singleplayer stars is updated.
        /// </summary>
        /// <param name="numStarsCollected">Number stars collected.</param>
        protected void OnSinglePlayerMissionStarsUpdated(int numStarsCollected)
        {
            foreach(GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendSingleplayerStarsAcquired(numStarsCollected);
            }
        }
        
        /// <summary>
        /// Callback occuring when a user instantly heals a soldier (by using HC).
        /// </summary>
        protected void OnInstantHealSoldier()
        {
            string instantHealedSoldiersSave = GetSaveStringFor("InstantHealedSoldiers");
            // Same counting as covers: the first instant heal reports 1, and the stored value
            // already includes this heal when clients receive it.
            int timesInstantHealedSoldiers = GameSaveController.Get().GetInt(instantHealedSoldiersSave, 0) + 1;
            GameSaveController.Get().SetInt(instantHealedSoldiersSave, timesInstantHealedSoldiers);

            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendSoldierInstantHealed(timesInstantHealedSoldiers);
            }
        }

        /// <summary>
        /// Callback called when a soldier finishes healing.
        /// </summary>
        /// <param name="soldierName">Soldier name.</param>
        protected void OnSoldierFinishedHealing(int slotIndex, string soldierName)
        {
            string healedSoldiersSave = GetSaveStringFor("HealedSoldiers");
            // Same counting as covers: the first finished heal reports 1, and the value is saved
            // before clients are notified.
            int timesHealedSoldiers = GameSaveController.Get().GetInt(healedSoldiersSave, 0) + 1;
            GameSaveController.Get().SetInt(healedSoldiersSave, timesHealedSoldiers);

            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendSoldierHealed(timesHealedSoldiers, soldierName);
            }
        }

        /// <summary>
        /// Sends the app stopped event to all active event loggers.
        /// </summary>
        protected void SendAppStopped()
        {
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendAppStopped();
            }
        }

        /// <summary>
        /// Sends the player level changed event to all active event loggers.
        /// </summary>
        /// <param name="newLevel">New level.</param>
        /// <param name="oldLevel">Old level.</param>
        protected void SendPlayerLevelChanged(int newLevel, int oldLevel)
        {
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendPlayerLevelChanged(newLevel, oldLevel);
            }
        }

        /// <summary>
        /// Sends the defense editor entered event to all active event loggers.
        /// </summary>
        public void SendDefenseEditorEntered()
        {
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendDefenseEditorEntered();
            }
        }

        /// <summary>
        /// Sends the defense editor emplacements used.
        /// </summary>
        /// <param name="allSerializedEmplacements">All serialized emplacements.</param>
        public void SendDefenseEditorEmplacementsUsed(string allSerializedEmplacements)
        {
            List<DefenseGrid.DefenseGridEmplacement> allUsedEmplacements = DefenseGrid.DeserializeGridEmplacementsFromString(allSerializedEmplacements);
            
            // One event is sent per placed emplacement per client, so an emplacement placed
            // several times is reported several times.
            foreach(DefenseGrid.DefenseGridEmplacement placedEmplacement in allUsedEmplacements)
            {
                foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
                {
                    logger.SendDefenseEditorEmplacementUsed(placedEmplacement._PlacementDataHandlerID);
                }
            }
        }

        /// <summary>
        /// Sends the defense editor find new opponent event to all active event loggers.
        /// </summary>
        public void SendDefenseEditorFindNewOpponent()
        {
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendDefenseEditorFindNewOpponent();
            }
        }

        /// <summary>
        /// Sends the defense editor evaluation started event to all event loggers.
        /// </summary>
        public void SendDefenseEditorEvaluationStarted()
        {
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendDefenseEditorEvaluationStarted();
            }
        }

        /// <summary>
        /// Sends the advert viewed event to all event loggers.
        /// </summary>
        /// <param name="result">Whether the user has actually watched the ad.</param>
        public void SendAdvertViewed(DisplayAdResult result)
        {
            // Only completed views count. Any other result sends nothing.
            if (result == DisplayAdResult.Completed)
            {
                foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
                {
                    logger.SendAdvertWatched();
                }
            }
        }

        /// <summary>
        /// Sends the premium slot purchased event to all event loggers.
        /// </summary>
        public void SendPremiumSlotPurchased()
        {
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendPremiumSlotPurchased();
            }
        }

        /// <summary>
        /// Sends the elite status purchased event to all event loggers.
        /// This refers to the market item used for unlocking a soldier's elite status for a period of time.
        /// </summary>
        public void SendEliteStatusPurchased()
        {
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendEliteStatusPurchased();
            }
        }

        /// <summary>
        /// Sends the scrapyard mission finished event to all event loggers.
        /// </summary>
        /// <param name="ongoingMissionSlotIndex">Ongoing mission slot index.</param>
        protected void OnScrapMissionFinished(int ongoingMissionSlotIndex)
        {
            // The mission is looked up by slot when the event fires, so the slot must still hold
            // that mission at that moment. The mission class is sent as its int value.
            ScrapyardBuildingDataHandler.ScoutMissionData scrapyardMission = GameData.Get().ScrapyardDataHandler.GetOngoingScoutMissionData(ongoingMissionSlotIndex);
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendScrapyardMissionFinished((int)scrapyardMission._MissionClass);
            }
        }

        /// <summary>
        /// Sends the scrapyard mission started event to all event loggers.
        /// </summary>
        /// <param name="ongoingMissionSlotIndex">Ongoing mission slot index.</param>
        protected void OnScrapYardMissionStarted(int ongoingMissionSlotIndex)
        {
            // The started mission is read from the slot the event names, and its class is sent as
            // an int.
            ScrapyardBuildingDataHandler.ScoutMissionData scrapyardMission = GameData.Get().ScrapyardDataHandler.GetOngoingScoutMissionData(ongoingMissionSlotIndex);
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendScrapyardMissionStarted((int)scrapyardMission._MissionClass);
            }
        }

        /// <summary>
        /// Sends a combat mission success event to all event loggers.
        /// </summary>
        public void SendMissionSuccess()
        {
            string currentMissionName = GetCurrentMissionName();
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendMissionSuccess(currentMissionName);
            }
        }

        /// <summary>
        /// Sends a combat mission started event to all event loggers.
        /// </summary>
        public void SendMissionStarted()
        {
            string currentMissionName = GetCurrentMissionName();
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendMissionStarted(currentMissionName);
            }
        }

        /// <summary>
        /// Sends a combat mission failed event to all event loggers.
        /// </summary>
        public void SendMissionFailed()
        {
            string currentMissionName = GetCurrentMissionName();
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendMissionFailed(currentMissionName);
            }
        }

        /// <summary>
        /// Sends a combat mission abandoned event to all event loggers.
        /// </summary>
        public void SendMissionAbandoned()
        {
            string currentMissionName = GetCurrentMissionName();
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendMissionAbandoned(currentMissionName);
            }
        }

        /// <summary>
        /// Sends a hard currency acquired event to all event loggers.
        /// </summary>
        /// <param name="count">The acquired amount of hard currency.</param>
        public void SendHardCurrencyAcquired(int count)
        {
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendHardCurrencyAcquired(count);
            }
        }

        /// <summary>
        /// Sends a hard currency acquired inorganically event to all event loggers.
        /// </summary>
        /// <param name="count">The acquired amount of hard currency.</param>
        public void SendHardCurrencyAcquiredInorganically(int count)
        {
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendHardCurrencyAcquiredInorganically(count);
            }
        }

        /// <summary>
        /// Sends a hard currency spent event to all event loggers.
        /// </summary>
        /// <param name="count">The spent amount of hard currency.</param>
        public void SendHardCurrencySpent(int count)
        {
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendHardCurrencySpent(count);
            }
        }

        /// <summary>
        /// Sends a real money spent event to all event loggers, for the given SKU item.
        /// </summary>
        /// <param name="purchasedItemSKU">Purchased item SK.</param>
        public void SendRealMoneySpent(string purchasedItemSKU)
        {
            IAPManager.SKUItemData itemData = IAPManager.Get().SkuData.GetSKUItem(purchasedItemSKU);

            // An SKU with no game code stops here, and no client receives a real-money event for
            // it.
            if(itemData._SkuGameCode.IsEmptyOrNull())
            {
                Debug.LogError(TAG + "Wrong SKU provided.");
                return;
            }

            IAPClientInterface.MarketItemInfo marketItemInfo = IAPManager.Get().GetMarketItemInfo(purchasedItemSKU);

            if(marketItemInfo != null)
            {
                // "UKN" is what gets sent when the display string is empty. In that case the
                // amount is whatever the _Price calculation produced, which can be 0.
                string currencyString = "UKN";
                // This is only a placeholder. It is overwritten before it is parsed and is never
                // sent.
                string changeString = "000";
                // Nonzero only when _Price is at least 10000, because the int cast truncates
                // toward zero: 12990000 gives 1299, while 9999 gives 0. A zero or negative result
                // is what sends the code below to read the display string instead.
                int changeInLocalizedCurrency = (int) (marketItemInfo._Price * 0.0001);

                if(!marketItemInfo._PriceAndCurrency.IsEmptyOrNull())
                {
                    string priceAndCurrency = marketItemInfo._PriceAndCurrency;

                    // Takes the first three characters as the currency code, so the display string
                    // must be at least three characters long. For "EUR1.99" this yields "EUR".
                    currencyString = priceAndCurrency.Substring(0, 3);

                    if(changeInLocalizedCurrency <= 0)
                    {
                        // Everything after the code is taken as the amount, and removing the dots
                        // turns "1.99" into "199". Only dots are stripped, so any other separator
                        // or symbol left in the text makes the parse below fail.
                        changeString = priceAndCurrency.Substring(3, priceAndCurrency.Length - 3);
                        changeString = changeString.Replace(".", string.Empty);

                        if(!int.TryParse(changeString, out changeInLocalizedCurrency))
                        {
                            // On a failed parse, both the amount and the currency switch to the
                            // default cost in USD, rounded to hundredths. A default cost of 0.99
                            // gives 99. The currency code read above is dropped, so the amount and
                            // currency always match each other.
                            changeInLocalizedCurrency = Mathf.RoundToInt(itemData._DefaultRealMoneyCost * 100f);
                            currencyString = "USD";
                        }
                    }
                }

                foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
                {
                    // "Diamonds" is the fixed reward currency name sent with every purchase.
                    logger.SendRealMoneySpent(purchasedItemSKU, changeInLocalizedCurrency, currencyString, "Diamonds", itemData.FullHardCurrencyReward);
                }
            }
            else
            {
                foreach(GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
                {
                    // Without market info, the default cost is always reported in USD, in the same
                    // hundredths form as the parse fallback.
                    logger.SendRealMoneySpent(purchasedItemSKU, Mathf.RoundToInt(itemData._DefaultRealMoneyCost * 100f), "USD", "Diamonds", itemData.FullHardCurrencyReward);
                }
            }
        }

        /// <summary>
        /// Sends all the selection screen (combat arming phase) events to all event loggers. Generic event type of SelectedForCombat is
        /// for now reserved to soldiers, covers and commander abilities.
        /// </summary>
        public void SendSelectionScreenEvents()
        {
            // Without a gameplay screen there are no selections to report, so nothing is sent.
            if(GameplayScreen.Get() == null)
            {
                return;
            }

            // The name is resolved once, so every selection event from this call shares the same
            // mission name.
            string currentMissionName = GetCurrentMissionName();
            foreach(GameplayScreen.SelectedUnit nextUnit in GameplayScreen.Get().GetNamesOfUsedUnits())
            {
                // _UnitType is an int compared against the enum values cast to int. Any unit type
                // other than these three is ignored.
                switch(nextUnit._UnitType)
                {
                    case (int)SelectedUnitTypeHelper.UnitType.eSoldier:
                        SendSoldierSelectedForCombat(nextUnit._UnitName, currentMissionName);
                        break;
                    case (int)SelectedUnitTypeHelper.UnitType.eCover:
                        SendCoverSelectedForCombat(nextUnit._UnitName, currentMissionName);
                        break;
                    case (int)SelectedUnitTypeHelper.UnitType.eCommanderAbility:
                        SendCommanderAbilitySelectedForCombat(nextUnit._UnitName, currentMissionName);
                        break;
                }
            }
        }

        /// <summary>
        /// Sends the soldier selected for combat event to all event loggers.
        /// </summary>
        /// <param name="soldierName">Soldier name.</param>
        /// <param name="missionName">Mission name.</param>
        protected void SendSoldierSelectedForCombat(string soldierName, string missionName)
        {
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendSoldierSelectedForCombat(soldierName, missionName);
            }
        }

        /// <summary>
        /// Sends the cover selected for combat event to all event loggers.
        /// </summary>
        /// <param name="coverName">Cover name.</param>
        /// <param name="missionName">Mission name.</param>
        protected void SendCoverSelectedForCombat(string coverName, string missionName)
        {
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendCoverSelectedForCombat(coverName, missionName);
            }
        }

        /// <summary>
        /// Sends the commander ability selected for combat event to all event loggers.
        /// </summary>
        /// <param name="commanderAbilityName">Commander ability name.</param>
        /// <param name="missionName">Mission name.</param>
        protected void SendCommanderAbilitySelectedForCombat(string commanderAbilityName, string missionName)
        {
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendCommanderAbilitySelectedForCombat(commanderAbilityName, missionName);
            }
        }

        /// <summary>
        /// Sends the soldier deployed event to all event loggers.
        /// </summary>
        /// <param name="soldierName">Soldier name.</param>
        public void SendSoldierDeployed(string soldierName)
        {
            string currentMissionName = GetCurrentMissionName();
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendSoldierDeployed(soldierName, currentMissionName);
            }
        }

        /// <summary>
        /// Sends the cover deployed event to all event loggers.
        /// </summary>
        /// <param name="coverName">Cover name.</param>
        public void SendCoverDeployed(string coverName)
        {
            string currentMissionName = GetCurrentMissionName();
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendCoverDeployed(coverName, currentMissionName);
            }
        }

        /// <summary>
        /// Sends the soldier destroyed event to all event loggers.
        /// </summary>
        /// <param name="soldierName">Soldier name.</param>
        public void SendSoldierKilled(string soldierName)
        {
            string currentMissionName = GetCurrentMissionName();
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendSoldierKilled(soldierName, currentMissionName);
            }
        }

        /// <summary>
        /// Sends the cover destroyed event.
        /// </summary>
        /// <param name="coverName">Cover name.</param>
        public void SendCoverDestroyed(string coverName)
        {
            string currentMissionName = GetCurrentMissionName();
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendCoverDestroyed(coverName, currentMissionName);
            }
        }

        /// <summary>
        /// Sends the event of a special ability of a soldier having been used to all event loggers.
        /// </summary>
        /// <param name="abilityName">Ability name.</param>
        public void SendSoldierAbilityUsed(string abilityName)
        {
            string currentMissionName = GetCurrentMissionName();
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendSoldierAbilityUsed(abilityName, currentMissionName);
            }
        }

        /// <summary>
        /// Sends the commander ability used event to all event loggers.
        /// </summary>
        /// <param name="abilityName">Ability name.</param>
        public void SendCommanderAbilityUsed(string abilityName)
        {
            string currentMissionName = GetCurrentMissionName();
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendCommanderAbilityUsed(abilityName, currentMissionName);
            }
        }

        /// <summary>
        /// Sends the emplacement destroyed by primary (turns emplacement red directly) event to all event loggers.
        /// </summary>
        /// <param name="emplacementName">Emplacement name.</param>
        public void SendEmplacementDestroyedByPrimary(string emplacementName)
        {
            string currentMissionName = GetCurrentMissionName();
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendEmplacementDestroyedByPrimary(emplacementName, currentMissionName);
            }
        }

        /// <summary>
        /// Sends the emplacement destroyed by power outage (power related abilities, environmental power facilities) event to all event loggers.
        /// </summary>
        /// <param name="emplacementName">Emplacement name.</param>
        public void SendEmplacementDestroyedByPowerOutage(string emplacementName)
        {
            string currentMissionName = GetCurrentMissionName();
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendEmplacementDestroyedByPowerOutage(emplacementName, currentMissionName);
            }
        }

        /// <summary>
        /// Sends the emplacement destroyed by special ability event to all event loggers.
        /// (This refers to soldier abilities that cause instant death on an emplacement)
        /// </summary>
        /// <param name="emplacementName">Emplacement name.</param>
        public void SendEmplacementDestroyedBySpecialAbility(string emplacementName)
        {
            string currentMissionName = GetCurrentMissionName();
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendEmplacementDestroyedBySpecialAbility(emplacementName, currentMissionName);
            }
        }

        /// <summary>
        /// Sends the emplacement destroyed by commander ability event to all event loggers.
        /// </summary>
        /// <param name="emplacementName">Emplacement name.</param>
        public void SendEmplacementDestroyedByCommanderAbility(string emplacementName)
        {
            string currentMissionName = GetCurrentMissionName();
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendEmplacementDestroyedByCommanderAbility(emplacementName, currentMissionName);
            }
        }

        /// <summary>
        /// Sends the tutorial event to all event loggers.
        /// </summary>
        /// <param name="eventName">Event name.</param>
        public void SendTutorialEvent(string eventName)
        {
            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendTutorialEvent(eventName);
            }
        }

        /// <summary>
        /// Sends the vault looted event to all event loggers.
        /// </summary>
        public void SendVaultLooted()
        {
            string vaultLootedCountSaveString = GetSaveStringFor("VaultLootedCount");
            // Same counting as covers: the first looted vault reports 1, and the value is saved
            // before clients are notified.
            int vaultLootedCount = GameSaveController.Get().GetInt(vaultLootedCountSaveString, 0) + 1;
            GameSaveController.Get().SetInt(vaultLootedCountSaveString, vaultLootedCount);

            foreach (GameplayEventLoggerClient logger in _ActiveGameplayEventLoggerClients)
            {
                logger.SendVaultLooted(vaultLootedCount);
            }
        }

        /// <summary>
        /// Claim daily quest reward event; currently not forwarded to any event logger.
        /// </summary>
        /// <param name="questID">Quest ID.</param>
        public void SendClaimDailyQuestReward(int questID)
        {
        }

        /// <summary>
        /// Claim final quest reward event; currently not forwarded to any event logger.
        /// </summary>
        /// <param name="finalRewardIndex">Final reward index.</param>
        public void SendClaimFinalQuestReward(DailyQuestsData.FinalRewardIndex finalRewardIndex)
        {
        }

        /// <summary>
        /// Enabled daily quests double final reward event; currently not forwarded to any event logger.
        /// </summary>
        public void SendEnabledDailyQuestsDoubleFinalReward()
        {
        }

        /// <summary>
        /// Returns a name for the current mission (generates a prefix with "MISSION_" as well), so that it can be used with the event loggers.
        /// </summary>
        /// <returns>The current mission name.</returns>
        protected string GetCurrentMissionName()
        {
            string missionID = null;
            // MissionController.Get() is used without a null check, unlike the controllers checked
            // below.
            MissionConfiguration currentMission = MissionController.Get().CurrentMissionData;

            if(currentMission != null)
            {
                missionID = currentMission.MissionID;
            }

            // The fallback applies when there is no mission data or its ID is empty. Multiplayer
            // is checked before the military base, so a scene with both reports multiplayer.
            if(missionID.IsEmptyOrNull())
            {
                if(MultiplayerCombatSceneController.Get() != null)
                {
                    if(MultiplayerCombatSceneController.Get().IsEvaluationOnly)
                    {
                        missionID = "evaluation";
                    }
                    else
                    {
                        missionID = "multiplayer";
                    }
                }
                else if(MilitaryBaseController.Get() != null)
                {
                    missionID = "militaryBase";
                }
                else
                {
                    missionID = "unknown";
                }
            }
            
            // The prefix is always added. For example, ID "M05" becomes "MISSION_M05", and an
            // evaluation with no mission data becomes "MISSION_evaluation".
            return "MISSION_" + missionID;
        }
        #endregion

        /// <summary>
        /// Contains all tutorial events.
        /// </summary>
        public class TUTORIALEVENTS
        {
            /// <summary>
            /// 1st part of tutorial started.
            /// </summary>
            public const string Tutorial01Started = "tcTutorial01Started";
            /// <summary>
            /// Soldier placed in 1st part of tutorial.
            /// </summary>
            public const string Tutorial01SoldierPlaced = "tcTutorial01SoldierPlaced";
            /// <summary>
            /// Cover placed in 1st part of tutorial.
            /// </summary>
            public const string Tutorial01CoverPlaced = "tcTutorial01CoverPlaced";
            /// <summary>
            /// 1st part of tutorial finished.
            /// </summary>
            public const string Tutorial01Finished = "tcTutorial01Finished";

            /// <summary>
            /// 2nd part of tutorial started.
            /// </summary>
            public const string Tutorial02Started = "tcTutorial02Started";
            /// <summary>
            /// Soldier placed in 2nd part of tutorial.
            /// </summary>
            public const string Tutorial02SoldierPlaced = "tcTutorial02SoldierPlaced";
            /// <summary>
            /// Cover placed in 2nd part of tutorial.
            /// </summary>
            public const string Tutorial02CoverPlaced = "tcTutorial02CoverPlaced";
            /// <summary>
            /// Main base powerplant destroyed in 2nd part of tutorial.
            /// </summary>
            public const string Tutorial02BatteryDestroyed = "tcTutorial02BatteryDestroyed";
            /// <summary>
            /// Soldier moved in 2nd part of tutorial.
            /// </summary>
            public const string Tutorial02SoldierMoved = "tcTutorial02SoldierMoved";
            /// <summary>
            /// 2nd part of tutorial finished.
            /// </summary>
            public const string Tutorial02Finished = "tcTutorial02Finished";

            /// <summary>
            /// HQ built (first time).
            /// </summary>
            public const string TutorialM01HQBuilt = "tcTutorial_m01HQBuilt";
            /// <summary>
            /// Barracks built (first time).
            /// </summary>
            public const string TutorialM01BarracksBuilt = "tcTutorial_m01BarracksBuilt";
            /// <summary>
            /// Player entered HQ.
            /// </summary>
            public const string TutorialM01HQEntered = "tcTutorial_m01HQEntered";
            /// <summary>
            /// Player clicked on PLAY NEXT MAP (previous map was combat) for the first time.
            /// </summary>
            public const string TutorialM01NextMapClicked = "tcTutorial_m01PlayNextMapClicked";

            /// <summary>
            /// Cover lab built (forst time).
            /// </summary>
            public const string TutorialM02CoverLabBuilt = "tcTutorial_m02CoverLabBuilt";
            /// <summary>
            /// Factory built (first time)
            /// </summary>
            public const string TutorialM02FactoryBuilt = "tcTutorial_m02FactoryBuilt";
            /// <summary>
            /// Player entered factory.
            /// </summary>
            public const string TutorialM02FactoryEntered = "tcTutorial_m02FactoryEntered";
            /// <summary>
            /// Player constructed 1st cover.
            /// </summary>
            public const string TutorialM02CoversConstructed = "tcTutorial_m02CoversConstructed";
            /// <summary>
            /// Player entered HQ.
            /// </summary>
            public const string TutorialM02HQEntered = "tcTutorial_m02HQEntered";
            /// <summary>
            /// Player clicked to start mission 3.
            /// </summary>
            public const string TutorialM02Mission03Started = "tcTutorial_m02Mission03Started";
        }
    }
}
