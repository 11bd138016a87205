using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Our;
using Our.UI;
using Quanolix.Utility;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DataTests : EngineTest
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        internal static void Set(object target, string field, object value)
        {
            for (Type t = target as Type ?? target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Any | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target is Type ? null : target, value); return; }
            }
            throw new MissingFieldException(field);
        }

        internal static T Handler<T>(Action<T> fill = null) where T : ScriptableObject
        {
            var handler = ScriptableObject.CreateInstance<T>();
            fill?.Invoke(handler);
            return handler;
        }

        internal static SoftCurrency Sc(int coins, int resources) { return new SoftCurrency { _Coins = coins, _Resources = resources }; }

        // A line from 0 to `max` input mapped onto 0 to `out` output: the time/soft currency to hard currency price.
        static CurrencyConversionData Price(int max, int output)
        {
            var data = new CurrencyConversionData();
            Set(data, "_Plateaus", new List<CurrencyConversionData.Plateau> { new CurrencyConversionData.Plateau(max, output) });
            return data;
        }

        static HeadquartersBuildingDataHandler.BuildingLevelData HqLevel(int buildTime, int coins, int storage)
        {
            return new HeadquartersBuildingDataHandler.BuildingLevelData
            {
                _BuildTime = buildTime, _ProvidedExperience = 10, _SoftCurrencyStorage = Sc(storage, storage), _CommandPoints = 10,
                _StandardUpgradeCostConfig = new BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration(Sc(coins, 0))
            };
        }

        // A screen as its prefab holds it, under the UI root: children named by its component ids.
        internal static T Screen<T>(params string[] ids) where T : Component
        {
            UIRoot root = UIRoot.Get();
            if (root == null) root = new GameObject("ui_root", typeof(RectTransform)).AddComponent<UIRoot>();
            var go = new GameObject(typeof(T).Name, typeof(RectTransform));
            go.transform.SetParent(root.transform, false);
            foreach (string id in ids)
            {
                string[] parts = id.Split(':');
                var child = new GameObject(parts[0], Type.GetType("UnityEngine.UI." + parts[1] + ", UnityEngine") ?? Type.GetType("UnityEngine." + parts[1] + ", UnityEngine") ?? typeof(UIRoot).Assembly.GetTypes().First(t => t.Name == parts[1]));
                child.transform.SetParent(go.transform, false);
            }
            return go.AddComponent<T>();
        }

        // The arsenal with its three commander abilities, two levels each (the first unlocked with arsenal level 1).
        internal static ArsenalBuildingDataHandler Arsenal()
        {
            return Handler<ArsenalBuildingDataHandler>(a =>
            {
                a._BuildingLevelData = new List<ArsenalBuildingDataHandler.BuildingLevelData> { new ArsenalBuildingDataHandler.BuildingLevelData() };
                var handlers = new List<CommanderAbilityDataHandler>();
                foreach (FieldInfo field in typeof(ArsenalBuildingDataHandler.CommanderAbilitiesData).GetFields())
                {
                    var ability = (CommanderAbilityDataBase)Activator.CreateInstance(field.FieldType);
                    var levels = (System.Collections.IList)field.FieldType.GetField("_AbilityLevelData").GetValue(ability);
                    for (int level = 1; level <= 2; level++)
                    {
                        var levelData = (CommanderAbilityDataBase.AbilityLevelDataBase)Activator.CreateInstance(levels.GetType().GetGenericArguments()[0]);
                        levelData._RequiredArsenalBuildingLevel = 1;
                        levelData._UpgradeTime = 600;
                        levelData._ProvidedExperience = 5;
                        levelData._StandardUpgradeCostConfig._SoftCurrencyCost = Sc(100, 0);
                        levels.Add(levelData);
                    }
                    field.SetValue(a._CommanderAbilitiesData, ability);
                    handlers.Add(new CommanderAbilityDataHandler(ability.GameDataID));
                }
                object wrapper = typeof(ArsenalBuildingDataHandler).GetField("_CommanderAbilityDataHandlers", Any).GetValue(a);
                Set(wrapper, "_Data", handlers.ToArray());
            });
        }

        // The game data asset as the game loads it (its handlers set, then OnEnable), the save on the App's object.
        internal static GameData Boot(int coins, int hardCurrency, params ScriptableObject[] extra)
        {
            Set(typeof(GameDataBase), "_Instance", null);
            var data = ScriptableObject.CreateInstance<GameData>();
            var player = Handler<PlayerDataHandler>(p =>
            {
                p._StartValues = new PlayerDataHandler.StartValues { _HardCurrency = hardCurrency, _SoftCurrency = Sc(coins, coins) };
                p._LevelData = new List<PlayerDataHandler.LevelData>
                {
                    new PlayerDataHandler.LevelData(), new PlayerDataHandler.LevelData { _RequiredExperiences = 20, _LevelUpReward = new PlayerDataHandler.LevelUpReward { _HardCurrency = 5 } }
                };
                p._PlayerRenameCostData = new List<int> { 0, 50 };
                Set(p, "_MissionRewards", new PlayerDataHandler.MissionRewards { _EndlessXpPerHpKilledCoeficient = 2, _EndlessScPerHpKilledCoeficient = 3 });
                Set(p, "_TimeToHardCurrencyTradeConfig", Price(3600, 60));
                Set(p, "_CreationTimeToHardCurrencyTradeConfig", Price(3600, 30));
                object trade = Activator.CreateInstance(typeof(PlayerDataHandler).GetField("_SoftCurrencyToHardCurrencyTradeConfig", Any).FieldType, true);
                Set(trade, "_Coins", Price(1000, 10));
                Set(trade, "_Resources", Price(1000, 10));
                Set(p, "_SoftCurrencyToHardCurrencyTradeConfig", trade);
            });
            var handlers = new List<ScriptableObject>
            {
                player,
                Handler<HeadquartersBuildingDataHandler>(h => h._BuildingLevelData = new List<HeadquartersBuildingDataHandler.BuildingLevelData> { HqLevel(0, 0, 1000), HqLevel(600, 300, 2000) }),
                Handler<VaultBuildingDataHandler>(),
                Arsenal(),
            };
            handlers.AddRange(extra);
            foreach (ScriptableObject handler in handlers)
            {
                FieldInfo field = typeof(GameData).GetFields(Any).First(f => f.FieldType == handler.GetType());
                field.SetValue(data, handler);
            }
            typeof(GameData).GetMethod("OnEnable", Any).Invoke(data, null);

            var app = new GameObject("App");
            app.AddComponent<App>();
            app.AddComponent<Cloud>();
            PlayerPrefs.SetString("Headquarters/BuildingLevel", "1");
            PlayerPrefs.SetString("Arsenal/BuildingLevel", "1");
            app.AddComponent<GameSaveController>();
            app.AddComponent<PlayerDataController>();
            new GameObject("GamePurchaseManager").AddComponent<GamePurchaseManager>();
            Screen<GamePurchaseMessageBoxScreen>("animator:Animator", "header_label:Text", "message_label:Text", "item_icon:Image",
                "purchase_button:Button", "purchase_button_label:Text", "close_button:Button");
            return data;
        }

        // A43: the player's coins and resources start from the save, are capped by the HQ storage and spent only when enough.
        [Fact]
        public void PlayerEconomyIsCappedByHeadquartersAndRefusesOverspending()
        {
            GameData data = Boot(1500, 10);
            PlayerDataHandler player = data.PlayerDataHandler;
            Assert.Equal(1000, player.Coins);
            Assert.Equal(1000, player.MaxCoins);
            Assert.False(player.SpendSoftCurrency(Sc(1200, 0)));
            Assert.True(player.SpendSoftCurrency(Sc(400, 100)));
            Assert.Equal((600, 900), (player.Coins, player.Resources));
            Assert.Equal("600", PlayerPrefs.GetString(PlayerDataHandler._CoinsSaveKey));
        }

        // C4: a soft-currency purchase short of coins offers the missing coins for hard currency; confirming buys them and pays.
        [Fact]
        public void MissingSoftCurrencyIsOfferedForHardCurrency()
        {
            GameData data = Boot(100, 50);
            bool? result = null;
            GamePurchaseManager.Get().PurchaseForSoftCurrency(Sc(400, 0), r => result = r);
            var box = GamePurchaseMessageBoxScreen.Get();
            EngineLoop.RunFrames(30);
            Assert.True(box.IsOpenedOrOpening);
            Assert.Null(result);
            box.transform.Find("purchase_button").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(result);
            Assert.Equal(0, data.PlayerDataHandler.Coins);
            Assert.Equal(47, data.PlayerDataHandler.HardCurrency);
        }

        // C13: a commander ability upgrades for coins on a timer, finishes at once for hard currency and gains its level.
        [Fact]
        public void CommanderAbilityUpgradesOnTimerAndFinishesForHardCurrency()
        {
            GameData data = Boot(500, 50);
            CommanderAbilityDataHandler ability = data.ArsenalBuildingDataHandler.GetCommanderAbilityHandler(0);
            Assert.Equal(1, ability.CurrentLevel);
            ability.Upgrade();
            Assert.True(ability.IsUpgrading());
            Assert.Equal(400, data.PlayerDataHandler.Coins);
            Assert.False(data.ArsenalBuildingDataHandler.GetCommanderAbilityHandler(1).CanUpgradeNow());
            ability.InstantFinishUpgrade();
            EngineLoop.Step();
            Assert.Equal(2, ability.CurrentLevel);
            Assert.Equal(40, data.PlayerDataHandler.HardCurrency);
            Assert.Equal(30, data.PlayerDataHandler.Experience);
        }
    

        // B27: the first two missions are open, the next unlocks once the one before has a star; stars by time, reward split per star.
        [Fact]
        public void MissionUnlockChainAndStarRewards()
        {
            var missions = new List<MissionConfiguration>();
            for (int i = 1; i <= 4; i++)
            {
                var mission = new MissionConfiguration();
                Set(mission, "_MissionID", "m" + i);
                mission.RewardPool._Coins = 1000;
                missions.Add(mission);
            }
            var database = Handler<MissionDatabaseHandler>(d => d._MissionSets = new List<MissionConfigurationSet> { new MissionConfigurationSet { _MissionConfigurationList = missions } });
            GameData data = Boot(0, 0, database);

            Assert.Equal(new[] { false, false, true, true }, missions.Select(m => m.IsLocked));
            Assert.Equal(3, missions[1].CalcStarCountForTime(25));
            Assert.Equal(2, missions[1].CalcStarCountForTime(60));
            Assert.Equal(550, missions[1].CalculateRewardForNewStarsCount(2)._Coins);
            missions[1].SetPlayerStarResult(2);
            missions[1].SetPlayerStarResult(1);
            Assert.Equal(2, missions[1].GetPlayerStarResult());
            Assert.Equal(450, missions[1].CalculateRewardForNewStarsCount(3)._Coins);
            Assert.Equal(new[] { false, false, false, true }, missions.Select(m => m.IsLocked));
            missions[2].Open();
            Assert.True(data.MissionDatabaseHandler.IsMissionOpened(missions[2]));
            missions[3].Open();
            Assert.False(missions[3].IsOpened());
        }
    

        // D20: a won mission pays its pass share once, the time star in full when within the limit, the CP star by the reward curve.
        [Fact]
        public void MissionRewardPaysEachStarShareOnce()
        {
            Boot(0, 0);
            var mission = ScriptableObject.CreateInstance<MissionData>();
            mission._MissionTimeLimit = 60;
            mission._MissionCpLimit = 10;
            Set(mission, "_TotalMissionRewards", new MissionData.MissionRewards { _XP = 100, _SC = 1000, _Score = 500 });
            var stats = new MissionStats();

            var reward = new MissionReward(true, 60, 20, mission, stats);
            Assert.Equal((850, 85, 425), (reward.SC, reward.XP, reward.Score));
            Assert.Equal(425, stats._HighScore);
            var again = new MissionReward(true, 60, 20, mission, stats);
            Assert.Equal((0, 0, 425), (again.SC, again.XP, again.Score));
            Assert.Equal(0, new MissionReward(false, 10, 1, mission, stats).Score);
        }
    

        // A44, B27: the shipped game data holds the handlers, the offline save initializes them all, and the campaign,
        // holding every mission the code names, opens one mission after another from the intro on.
        [Fact]
        public void ShippedGameDataInitializesAndItsCampaignUnlocksFromIntro()
        {
            var data = Resources.Load<GameData>("GameData/game_data");
            Assert.DoesNotContain(typeof(GameData).GetFields(Any).Where(f => typeof(GameDataHandlerBase).IsAssignableFrom(f.FieldType)), f => f.GetValue(data) == null);
            var errors = new List<string>();
            Application.logMessageReceived += (message, stack, type) => { if (type != LogType.Log && type != LogType.Warning) errors.Add(message); };
            new GameObject("App").AddComponent<App>().gameObject.AddComponent<GameSaveController>();
            Assert.True(data.DataInitialized);
            Assert.Empty(errors);

            List<MissionConfiguration> campaign = data.MissionDatabaseHandler._MissionSets.SelectMany(s => s._MissionConfigurationList).ToList();
            Assert.Equal("intro", campaign[0].MissionID);
            Assert.Subset(campaign.Select(m => m.MissionID).ToHashSet(), new HashSet<string> { "intro", "1.1", "1.4", "1.5" });
            Assert.True(campaign.Last().IsLocked);
            foreach (MissionConfiguration mission in campaign)
            {
                Assert.False(mission.IsLocked);
                mission.SetPlayerStarResult(1);
            }
        }

        // C51: the offline save restores a JSON dump from SaveData/ into the save and writes the loaded values back out as a dump.
        [Fact]
        public void OfflineSaveLoadsAndWritesDumps()
        {
            Boot(0, 0);
            var dump = new GameSaveJSONSerializer();
            dump.SetValue(PlayerDataHandler._CoinsSaveKey, 700);
            dump.SetValue(PlayerDataHandler._PlayerNameSaveKey, "Rook");
            string dir = System.IO.Path.Combine(Application.persistentDataPath, "SaveData");
            System.IO.Directory.CreateDirectory(dir);
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "start.json"), dump.ToJson());

            GameSaveController save = GameSaveController.Get();
            Assert.True(save.LoadGameSaveDump("start"));
            Assert.Equal(700, save.GetInt(PlayerDataHandler._CoinsSaveKey, 0));
            Assert.Equal("Rook", save.GetString(PlayerDataHandler._PlayerNameSaveKey, ""));
            Assert.True(save.SaveGameSaveDump("copy"));
            var copy = new GameSaveJSONSerializer();
            Assert.True(copy.FromJson(System.IO.File.ReadAllText(System.IO.Path.Combine(dir, "copy.json"))));
            Assert.Equal("Rook", copy.GetString(PlayerDataHandler._PlayerNameSaveKey, ""));
            Assert.False(save.LoadGameSaveDump("missing"));
        }

        // A rifleman barracks at level 1 with its soldiers (capacity 4, heal 60 s for 100 coins) and a two-bed hospital.
        internal static ScriptableObject[] Hospital(HospitalBuildingDataHandler.HealingSpeedUpMode mode = HospitalBuildingDataHandler.HealingSpeedUpMode.InstantHeal)
        {
            PlayerPrefs.SetString("Hospital/BuildingLevel", "1");
            PlayerPrefs.SetString("Rifleman/BuildingLevel", "1");
            var hospital = Handler<HospitalBuildingDataHandler>(h => Newtonsoft.Json.JsonConvert.PopulateObject(
                "{ '_BuildingLevelData': [ { '_HealCapacity': 2, '_InstantHealAllDiscount': 1.0 } ]," +
                "  '_HealingPremiumSlotData': { '_PremiumSlotCountObsolete': -1, '_PremiumSlotCostsHC': [ 10 ] } }", h));
            Set(hospital, "_DefaultHealingSpeedUpMode", mode);
            return new ScriptableObject[]
            {
                hospital,
                Handler<RiflemanBuildingDataHandler>(b => Newtonsoft.Json.JsonConvert.PopulateObject("{ '_BuildingLevelData': [ {} ] }", b)),
                Handler<RiflemanDataHandler>(r => Newtonsoft.Json.JsonConvert.PopulateObject(
                    "{ '_SoldierLevelData': [ { '_SoldierCapacity': 4, '_HealTime': 60, '_HealCost': { '_SoftCurrencyCost': { '_Coins': 100 } } } ] }", r)),
            };
        }

        // C8: an injured soldier takes a bed for coins, cancelling refunds half; a bed heals at once for hard currency.
        [Fact]
        public void HospitalHealsForCoinsRefundsHalfAndInstantHealsForHardCurrency()
        {
            GameData data = Boot(500, 50, Hospital());
            HospitalBuildingDataHandler hospital = data.HospitalDataHandler;
            RiflemanDataHandler rifleman = data.RiflemanDataHandler;
            SoundManager();
            rifleman.Debug_InjureSoldiers(2);
            hospital.StartHealingSoldier(rifleman);
            Assert.True(hospital.IsBedOccupied(0));
            Assert.Equal(400, data.PlayerDataHandler.Coins);
            Assert.Equal(60f, hospital.GetRemainingSecondsToHeal(0), 0);
            hospital.CancelHealingSoldier(0);
            Assert.False(hospital.IsBedOccupied(0));
            Assert.Equal(450, data.PlayerDataHandler.Coins);

            hospital.StartHealingSoldier(rifleman);
            hospital.InstantHealSoldier(0);
            ConfirmPurchase();
            Assert.False(hospital.IsBedOccupied(0));
            Assert.Equal(1, rifleman.InjuredSoldiers);
            Assert.Equal(49, data.PlayerDataHandler.HardCurrency);
        }

        // The cover factory at level 1 (two slots, half refunded) with 1x1 covers (capacity 3, 600 s for 100 coins) and the sound manager.
        internal static GameData CoverFactory(HospitalBuildingDataHandler.HealingSpeedUpMode mode = HospitalBuildingDataHandler.HealingSpeedUpMode.InstantHeal)
        {
            PlayerPrefs.SetString("Cover/BuildingLevel", "1");
            PlayerPrefs.SetString("Cover1x1/BuildingLevel", "1");
            var handlers = new List<ScriptableObject>(Hospital(mode))
            {
                Handler<CoverInstituteBuildingDataHandler>(f => Newtonsoft.Json.JsonConvert.PopulateObject(
                    "{ '_BuildingLevelData': [ {} ], '_CoverCanceledRelativeRefund': 0.5 }", f)),
                Handler<Cover1x1BuildingDataHandler>(b => b._BuildingLevelData.Add(new Cover1x1BuildingDataHandler.BuildingLevelData())),
                Handler<Cover1x2BuildingDataHandler>(b => b._BuildingLevelData.Add(new Cover1x2BuildingDataHandler.BuildingLevelData())),
                Handler<Cover1x3BuildingDataHandler>(b => b._BuildingLevelData.Add(new Cover1x3BuildingDataHandler.BuildingLevelData())),
            };
            foreach (Type cover in new[] { typeof(Cover1x1DataHandler), typeof(Cover1x2DataHandler), typeof(Cover1x3DataHandler) })
            {
                var handler = ScriptableObject.CreateInstance(cover);
                Newtonsoft.Json.JsonConvert.PopulateObject(
                    "{ '_CoverLevelData': [ { '_CoverCapacity': 3, '_TimeToCreateCover': 600, '_CreateCoverCost': { '_SoftCurrencyCost': { '_Coins': 100 } } } ] }", handler);
                handlers.Add(handler);
            }
            Set(typeof(CoverDataHandlerHelper), "_CoverDataHandlerList", null);
            GameData data = Boot(500, 50, handlers.ToArray());
            SoundManager();
            return data;
        }

        // The sound manager with its GUI audio source, which the start of healing and cover creation plays a click on.
        internal static void SoundManager()
        {
            var sound = new GameObject("SoundManager");
            sound.SetActive(false);
            var manager = sound.AddComponent<TCSoundManager>();
            Set(manager, "_MasterMixer", new UnityEngine.Audio.AudioMixer());
            Set(manager, "_GuiSoundSourcePrefab", new GameObject("gui_audio", typeof(AudioSource), typeof(SharedAudioSource)));
            sound.SetActive(true);
        }

        internal static void ConfirmPurchase()
        {
            GamePurchaseMessageBoxScreen.Get().transform.Find("purchase_button").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            EngineLoop.Step();
        }

        // D26: covers queue in the factory's slots for coins, create-all fills the free slots, cancelling refunds half.
        [Fact]
        public void CoverFactoryQueuesCoversForCoinsAndRefundsHalfOnCancel()
        {
            GameData data = CoverFactory();
            CoverInstituteBuildingDataHandler factory = data.CoverBuildingDataHandler;
            factory.CreateCover(data.Cover1x1DataHandler);
            Assert.Equal("Cover1x1", factory.GetCreatingCoverID(0));
            Assert.Equal(400, data.PlayerDataHandler.Coins);
            factory.CreateAllCovers(data.Cover1x1DataHandler);
            Assert.Equal((2, 0, 300), (factory.CalculateCurrentlyCreatedCoversCount(), factory.GetNumberOfFreeSlots(), data.PlayerDataHandler.Coins));
            factory.CancelCreatingCover(0);
            Assert.False(factory.IsCreatingCover(0));
            Assert.Equal(350, data.PlayerDataHandler.Coins);
        }

        // D27: in the hospital's reduce-time mode HC halves the time left; in instant mode HC finishes a cover at once.
        [Fact]
        public void CoverCreationSpeedsUpForHardCurrency()
        {
            GameData data = CoverFactory();
            CoverInstituteBuildingDataHandler factory = data.CoverBuildingDataHandler;
            factory.CreateCover(data.Cover1x1DataHandler);
            factory.ReduceCoverCreationTimeForHC();
            Assert.Equal(600f, factory.GetCreatingCoverTimer(0).GetRemainingTimeSecons(), 0);
            factory.InstantlyFinishCoverCreation(0);
            ConfirmPurchase();
            Assert.False(factory.IsCreatingCover(0));
            Assert.Equal(1, data.Cover1x1DataHandler.GetCreatedCoversCount());
            Assert.Equal(45, data.PlayerDataHandler.HardCurrency);
        }

        // D28: in the reduce-time mode a watched ad cuts the cover's time left by its multiplier; a skipped ad leaves it.
        [Fact]
        public void CoverCreationTimeIsCutOnlyByAWatchedAd()
        {
            GameData data = CoverFactory(HospitalBuildingDataHandler.HealingSpeedUpMode.ReduceHealTime);
            CoverInstituteBuildingDataHandler factory = data.CoverBuildingDataHandler;
            Application.platform = RuntimePlatform.Android;
            try
            {
                Create<ThreadingHelper>();
                Create<AdsManager>();
                Create<AdsPlayer>();
                EngineLoop.Step();
                factory.CreateCover(data.Cover1x1DataHandler);
                Supersonic.Agent.ProvideAd(false);
                factory.ReduceCoverCreationTimeByWatchingAds();
                ConfirmPurchase();
                Assert.Equal(600f, factory.GetCreatingCoverTimer(0).GetRemainingTimeSecons(), 0);
                Supersonic.Agent.ProvideAd(true);
                factory.ReduceCoverCreationTimeByWatchingAds();
                ConfirmPurchase();
                Assert.Equal(400f, factory.GetCreatingCoverTimer(0).GetRemainingTimeSecons(), 0);
            }
            finally
            {
                Application.platform = RuntimePlatform.LinuxPlayer;
            }
        }

        // C5: with both beds taken, healing one more offers a premium bed for HC; bought once, the hospital has three beds.
        [Fact]
        public void FullHospitalSellsOnePremiumBedForHardCurrency()
        {
            GameData data = Boot(500, 50, Hospital());
            SoundManager();
            Create<GameplayEventLogger>();
            HospitalBuildingDataHandler hospital = data.HospitalDataHandler;
            data.RiflemanDataHandler.Debug_InjureSoldiers(3);
            for (int i = 0; i < 3; i++)
            {
                hospital.StartHealingSoldier(data.RiflemanDataHandler);
            }
            Assert.Equal(2, hospital.CalcHealedSoldiersCount());
            ConfirmPurchase();
            Assert.Equal((3, 40), (hospital.CurrentHealCapacity, data.PlayerDataHandler.HardCurrency));
            Assert.False(hospital.HealingSlotsDataHandler.CanPurchasePremiumSlot());
            hospital.StartHealingSoldier(data.RiflemanDataHandler);
            Assert.Equal(3, hospital.CalcHealedSoldiersCount());
        }

        // B55: the HQ lists its level's storage and command points; its upgrade rows run from this level's values to the next.
        [Fact]
        public void HeadquartersListsLevelAndUpgradeRows()
        {
            GameData data = Boot(0, 0);
            Create<BuildingUpgradeUnlockIndicatorsConfiguration>();
            HeadquartersBuildingDataHandler hq = data.HeadquartersBuildingDataHandler;
            Assert.Equal(10, hq.CurrentPlayerCommandPoints);
            Assert.Equal(new[] { 1000f, 1000f, 10f }, hq.GetGUIProperties(1).Select(p => p._Value));
            BuildingUpgradeGUIProperty[] rows = hq.GetUpgradeGUIProperties(2).ToArray();
            Assert.Equal(4, rows.Length);
            Assert.Equal((1000f, 2000f, 2000f), (rows[0]._PreviousLevelBaseValue, rows[0]._CurrentLevelBaseValue, rows[0]._MaxLevelBaseValue));
            Assert.Equal(10f, rows[3]._CurrentLevelBaseValue);
        }

        // B55: the engineer barracks at level 2 size the engineers by their level; the skill tree opens at its skills' level and unlocks once, saved.
        [Fact]
        public void EngineerBarracksUnlockSkillTreeAtItsSkillsLevel()
        {
            PlayerPrefs.SetString("Engineer/BuildingLevel", "2");
            var engineer = Handler<EngineerDataHandler>(e => Newtonsoft.Json.JsonConvert.PopulateObject(
                "{ '_SoldierLevelData': [ { '_SoldierCapacity': 2 }, { '_SoldierCapacity': 3 } ] }", e));
            var skills = (List<SoldierSkillDataHandlerBase>)typeof(SoldierDataHandlerBase).GetField("_BaseSoldierSkills", Any).GetValue(engineer);
            skills.Add(new SoldierSkillDataHandlerBase { _MinLevelToUnlock = 2 });
            skills.Add(new SoldierSkillDataHandlerBase { _MinLevelToUnlock = 2 });
            var barracks = Handler<EngineerBuildingDataHandler>(b => b._BuildingLevelData.AddRange(new[] { new EngineerBuildingDataHandler.BuildingLevelData(), new EngineerBuildingDataHandler.BuildingLevelData() }));
            GameData data = Boot(0, 0, new List<ScriptableObject>(Hospital()) { barracks, engineer }.ToArray());
            Assert.Equal(3, data.EngineerDataHandler.SoldierCapacity);
            ContentLockDataHandler skillTreeLock = data.EngineerBuildingDataHandler.SkillTreeLockDataHandler;
            Assert.Equal(2, skillTreeLock.UnlockLevel);
            Assert.True(skillTreeLock.CanBeUnlocked());
            skillTreeLock.Unlock();
            Assert.True(skillTreeLock.IsUnlocked);
            Assert.False(skillTreeLock.CanBeUnlocked());
            Assert.Equal("1", PlayerPrefs.GetString("RifflemanBuilding/SkillTreeLock"));
        }
            // The base in its base mode and the upgrade screen's purchase settings, as the base scene holds them.
        public override void Dispose()
        {
            Set(typeof(MilitaryBaseUpgradeBuildingScreen), "_Instance", null);
            base.Dispose();
        }

        internal static void BaseScene()
        {
            var fade = new GameObject("FadeScreen", typeof(RectTransform));
            fade.transform.SetParent(UIRoot.Get().transform, false);
            Set(fade.AddComponent<FadeScreenColorTransition>(), "_FadeImage", new GameObject("fade_image").AddComponent<UnityEngine.UI.Image>());
            fade.AddComponent<FadeScreen>();
            Create<GameController>();
            Create<RateApplicationController>();
            Create<MilitaryBaseController>();
            var screen = new GameObject("MilitaryBaseUpgradeBuildingScreen");
            screen.SetActive(false);
            Set(typeof(MilitaryBaseUpgradeBuildingScreen), "_Instance", screen.AddComponent<MilitaryBaseUpgradeBuildingScreen>());
        }

        // C3: a building upgrades for coins on a timer, finishes at once for hard currency and gains its level, saved.
        [Fact]
        public void BuildingUpgradesOnTimerAndFinishesForHardCurrency()
        {
            GameData data = Boot(500, 50);
            BaseScene();
            HeadquartersBuildingDataHandler hq = data.HeadquartersBuildingDataHandler;
            hq.UpgradeBuilingLevel();
            Assert.True(hq.IsUpgrading);
            Assert.Equal(200, data.PlayerDataHandler.Coins);
            hq.InstantFinishUpgrade();
            EngineLoop.Step();
            Assert.Equal(2, hq.BuildingLevel);
            Assert.Equal(40, data.PlayerDataHandler.HardCurrency);
            Assert.Equal(2000, data.PlayerDataHandler.MaxCoins);
            Assert.Equal("2", PlayerPrefs.GetString("Headquarters/BuildingLevel"));
        }

        // A47: the barracks' skill tree stays locked below its level; the barracks reaching it announces it can be unlocked.
        [Fact]
        public void ContentLockOpensWhenItsBuildingReachesTheLevel()
        {
            ScriptableObject[] handlers = Hospital();
            ((RiflemanBuildingDataHandler)handlers[1])._BuildingLevelData.Add(new RiflemanBuildingDataHandler.BuildingLevelData { _BuildTime = 60 });
            var skills = (List<SoldierSkillDataHandlerBase>)typeof(SoldierDataHandlerBase).GetField("_BaseSoldierSkills", Any).GetValue(handlers[2]);
            skills.Add(new SoldierSkillDataHandlerBase { _MinLevelToUnlock = 2 });
            Newtonsoft.Json.JsonConvert.PopulateObject("{ '_SoldierLevelData': [ { '_SoldierCapacity': 5 } ] }", handlers[2]);
            GameData data = Boot(500, 50, handlers);
            BaseScene();
            ContentLockDataHandler skillTreeLock = data.RiflemanBuildingDataHandler.SkillTreeLockDataHandler;
            bool announced = false;
            skillTreeLock._OnCanBeUnlocked += () => announced = true;
            skillTreeLock.Unlock();
            Assert.False(skillTreeLock.IsUnlocked);
            data.RiflemanBuildingDataHandler.UpgradeBuilingLevel();
            Assert.True(data.RiflemanBuildingDataHandler.IsUpgrading);
            data.RiflemanBuildingDataHandler.InstantFinishUpgrade();
            EngineLoop.Step();
            Assert.Equal(2, data.RiflemanBuildingDataHandler.BuildingLevel);
            Assert.True(announced);
            skillTreeLock.Unlock();
            Assert.True(skillTreeLock.IsUnlocked);
        }

        // The scrapyard at level 1 (two mission slots, three scouts, 120 coins and 60 scrap an hour) with two 30-minute missions.
        internal static ScrapyardBuildingDataHandler Scrapyard()
        {
            PlayerPrefs.SetString("Scrapyard/BuildingLevel", "1");
            return Handler<ScrapyardBuildingDataHandler>(s =>
            {
                s._BuildingLevelData.Add(new ScrapyardBuildingDataHandler.BuildingLevelData
                {
                    _OngoingMisionSlotsCount = 2, _AvailableScoutsCount = 3, _AvailableLongMissionCount = 1,
                    _SoftCurrencyMissionRewardPerHour = Sc(120, 60), _MaxGeneratedSoftCurrency = Sc(600, 300)
                });
                for (int i = 0; i < 2; i++)
                {
                    s._ScoutMissions.Add(new ScrapyardBuildingDataHandler.ScoutMissionData
                    {
                        _MissionDuration = 30, _RequiredScoutsCount = 2, _LevelRangeToUnlock = new IntRange(1, 5),
                        _Reward1 = ScrapyardBuildingDataHandler.ScoutMissionRewardType.Coins, _Reward2 = ScrapyardBuildingDataHandler.ScoutMissionRewardType.Scrap
                    });
                }
            });
        }

        // C6: a mission the save holds as finished pays its coins and scrap and frees its scouts; too few free scouts refuse a start.
        [Fact]
        public void ScrapyardMissionPaysRewardsAndFreesItsScouts()
        {
            PlayerPrefs.SetString("Scrapyard/OngoingMission/0/MissionIndex", "0");
            PlayerPrefs.SetString("Scrapyard/OngoingMission/0/ScrapyardLevel", "1");
            PlayerPrefs.SetString("Scrapyard/OngoingMission/0/Timer", (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 10).ToString());
            GameData data = Boot(500, 50, Scrapyard());
            SoundManager();
            ScrapyardBuildingDataHandler scrapyard = data.ScrapyardDataHandler;
            EngineLoop.Step();
            Assert.Equal(1, scrapyard.AvailableScoutsCount);
            Assert.Equal(-1, scrapyard.StartScoutMission(0));
            scrapyard.CollectRewardsFromMission(0);
            Assert.Equal((560, 530), (data.PlayerDataHandler.Coins, data.PlayerDataHandler.Resources));
            Assert.Equal(3, scrapyard.AvailableScoutsCount);
            int slot = scrapyard.StartScoutMission(0);
            Assert.Equal(1800f, scrapyard.GetOngoingScoutMissionTimer(slot).GetRemainingTimeSecons(), 0);
            Assert.Equal(1, scrapyard.AvailableScoutsCount);
        }

        // A44: the registry holds the handlers by kind; re-initializing reads levels anew from the save; a second initialize is refused.
        [Fact]
        public void GameDataRegistryReinitializesFromTheSave()
        {
            GameData data = Boot(1500, 0);
            Assert.Equal(3, data.GetBuildingDataHandlersCount());
            Assert.Same(data.PlayerDataHandler, data.GetDataHandler<PlayerDataHandler>("PlayerData"));
            GameSaveController.Get().SetInt("Headquarters/BuildingLevel", 2);
            data.InitializeGameData();
            Assert.Equal(1, data.HeadquartersBuildingDataHandler.BuildingLevel);
            data.ReinitializeGameData();
            Assert.Equal(2, data.HeadquartersBuildingDataHandler.BuildingLevel);
            Assert.Equal(2000, data.PlayerDataHandler.MaxCoins);
        }

        // B54: every handler but the player's gets an MD5 of its JSON for server sync; server JSON repopulates one; empty JSON is refused.
        [Fact]
        public void HandlerHashesFollowTheirJson()
        {
            GameData data = Boot(0, 0);
            HeadquartersBuildingDataHandler hq = data.HeadquartersBuildingDataHandler;
            Dictionary<string, string> hashes = GameDataHashes.CreateGameDataHashTable(data.AllDataHandlers.Values.ToArray());
            Assert.Equal(data.AllDataHandlers.Count - 1, hashes.Count);
            Assert.DoesNotContain("PlayerData", hashes.Keys);
            Assert.Equal(hq.ComputeHash(), hashes[hq.GameDataTypeID]);
            Assert.True(GameDataHandlerBase.PopulateFromJson(hq, hq.ToJson().Replace("\"_BuildTime\": 600", "\"_BuildTime\": 900")));
            Assert.Equal(900, hq.TimeToUpgradeToNextLevel);
            Assert.NotEqual(hashes[hq.GameDataTypeID], hq.ComputeHash());
            Assert.False(GameDataHandlerBase.PopulateFromJson(hq, ""));
        }
            // The workshop at level 1 (of two) and a mine at level 1 whose level 2 needs workshop 1 and level 3 workshop 2 (600 s, 100 coins each).
        static ScriptableObject[] Workshop()
        {
            PlayerPrefs.SetString("Workshop/BuildingLevel", "1");
            PlayerPrefs.SetString("Emplacement/TrapMine/Level", "1");
            var levels = new List<TrapMineDataHandler.TrapMineLevelData>();
            for (int level = 1; level <= 3; level++)
            {
                var data = new TrapMineDataHandler.TrapMineLevelData { _RequiredWorkshopBuildingLevel = Math.Max(1, level - 1), _UpgradeTime = 600 };
                data._UpgradeCost._SoftCurrencyCost = Sc(level > 1 ? 100 : 0, 0);
                levels.Add(data);
            }
            return new ScriptableObject[]
            {
                Handler<WorkshopBuildingDataHandler>(w => w._BuildingLevelData.AddRange(new[] { new WorkshopBuildingDataHandler.BuildingLevelData(), new WorkshopBuildingDataHandler.BuildingLevelData() })),
                Handler<TrapMineDataHandler>(m => Set(m, "_TrapLevelData", levels)),
            };
        }

        // A40: an emplacement upgrades in the workshop for coins on a timer, finishes for hard currency; the next level waits for the workshop's.
        [Fact]
        public void WorkshopUpgradesEmplacementUntilWorkshopLevelLocksIt()
        {
            GameData data = Boot(500, 50, Workshop());
            TrapMineDataHandler mine = data.TrapMineDataHandler;
            Assert.True(mine.Upgrade());
            Assert.True(data.WorkshopBuildingDataHandler.IsEmplacementUpgrading());
            Assert.Equal(400, data.PlayerDataHandler.Coins);
            mine.InstantFinishUpgrade();
            EngineLoop.Step();
            Assert.Equal((2, 40), (mine.CurrentLevel, data.PlayerDataHandler.HardCurrency));
            Assert.Equal("2", PlayerPrefs.GetString("Emplacement/TrapMine/Level"));
            Assert.False(mine.Upgrade());
            Assert.Equal(2, mine.GetUnlockLevel());
        }

        // C12: the workshop lists the game data's emplacements it upgrades and finds the one its next level unlocks.
        [Fact]
        public void WorkshopListsItsEmplacements()
        {
            GameData data = Boot(0, 0, Workshop());
            WorkshopBuildingDataHandler workshop = data.WorkshopBuildingDataHandler;
            Assert.Equal(new EmplacementDataHandlerBase[] { data.TrapMineDataHandler }, workshop.EmplacementList);
            Assert.Empty(workshop.TurrentList);
            Assert.Same(data.TrapMineDataHandler, workshop.FindEmplacementUnlockedOnLevel(1));
            Assert.True(workshop.CanStartEmplacementUpgrade());
        }
            // B31: the 30-day rations, once bought, can be collected today and not bought again while running; a save whose days are over clears them.
        [Fact]
        public void ArmySurplusRunsItsDaysAndExpires()
        {
            GameData data = Boot(0, 0, Handler<PurchaseDataHandler>(), Handler<DynamicServerDataHandler>());
            ArmySurplusShopItemDataHandler rations = data.PurchaseDataHandler._ArmySurplusShopItemDataHandler;
            Assert.True(rations.ExecutePurchase());
            Assert.False(rations.ExecutePurchase());
            Assert.Equal(1, rations.CalculateCurrentDay());
            Assert.True(rations.CanCollectReward());
            Assert.Equal(135, rations.HCRewardPerDay);
            GameSaveController.Get().SetDouble("ArmySurplusEffect/StartTime", DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 31 * 86400);
            data.ReinitializeGameData();
            Assert.False(rations.IsRunning());
            Assert.True(rations.ExecutePurchase());
        }
            // A41: soldier stats follow the barracks level, raised by the hospital's HP and the arsenal's damage bonus; the injured count is kept in the save and never exceeds the soldiers.
        [Fact]
        public void SoldierStatsTakeBuildingBonusesAndInjuriesPersist()
        {
            ScriptableObject[] handlers = Hospital();
            ((HospitalBuildingDataHandler)handlers[0]).GetBuildingLevelData(1)._TroopHPBonus = 0.5f;
            SoldierDataHandlerBase.SoldierLevelDataBase level = ((RiflemanDataHandler)handlers[2]).GetSoldierLevelDataBase(1);
            (level._SoldierHealth, level._SoldierDamage) = (100, 40);
            GameData data = Boot(0, 0, handlers);
            data.ArsenalBuildingDataHandler._BuildingLevelData[0]._TroopDamageBonus = 0.25f;
            data.RiflemanDataHandler.OnSoldierInjured();
            data.ReinitializeGameData();
            RiflemanDataHandler rifleman = data.RiflemanDataHandler;
            Assert.Equal((150, 50), (rifleman.CurrentSoldierProperties._Health, rifleman.CurrentSoldierProperties._Damage));
            Assert.Equal((1, 3), (rifleman.InjuredSoldiers, rifleman.HealthySoldiers));
            rifleman.Debug_InjureSoldiers(10);
            Assert.Equal(4, rifleman.InjuredSoldiers);
        }

        // A42: created covers count in the save against the cover's capacity, those in the factory too; the factory's HP bonus raises them; the count stays at or above zero.
        [Fact]
        public void CreatedCoversCountAgainstCapacity()
        {
            GameData data = CoverFactory();
            Cover1x1DataHandler cover = data.Cover1x1DataHandler;
            cover.ChangeCreatedCoversCount(2);
            data.CoverBuildingDataHandler.CreateCover(cover);
            Assert.Equal((2, 1, 0), (cover.GetCreatedCoversCount(), cover.CalcFreeCoverCapacity(), cover.CalcFreeNotCreatedCoverCapacity()));
            Assert.Equal("2", PlayerPrefs.GetString(cover.GetCreatedCoversCountSaveKey()));
            data.CoverBuildingDataHandler.CurrentBuildingData._CoverHPBonus = 0.5f;
            cover.OnCoverFactoryPropertiesUpdated();
            Assert.Equal(150f, cover.GetMaxHealth);
            cover.ChangeCreatedCoversCount(-5);
            Assert.Equal(0, cover.GetCreatedCoversCount());
        }

        // A46: the commander's picture is a soldier portrait in a frame its barracks level unlocks (the others listed as locked); a chosen one is saved,
        // a hash naming no soldier refused.
        [Fact]
        public void ProfilePictureFrameNeedsTheSoldiersLevel()
        {
            GameData data = Boot(0, 0, Hospital());
            Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            Set(data.RiflemanDataHandler, "_SoldierStandardSprite", sprite);
            CommanderProfilePicture pictures = data.PlayerDataHandler.CommanderProfilePictureHandler;
            var frames = (System.Collections.IList)typeof(CommanderProfilePicture).GetField("_ProfilePictureFramesList", Any).GetValue(pictures);
            for (int level = 1; level <= 2; level++)
            {
                object frame = Activator.CreateInstance(frames.GetType().GetGenericArguments()[0]);
                Set(frame, "_Icon", sprite);
                Set(frame, "_AvailableFromLevel", level);
                frames.Add(frame);
            }
            List<CommanderProfilePicture.ProfilePictureData> all = pictures.GetAllProfilePictures();
            Assert.Equal(new[] { true, false }, all.Select(p => p.PrerequisitesMet));
            Assert.False(pictures.SetProfilePicture("SH.Sniper.1"));
            Assert.True(pictures.SetProfilePicture(all[0].Hash));
            Assert.Equal("SH.Rifleman.1", PlayerPrefs.GetString(CommanderProfilePicture._ProfilePictureSaveKey));
            Assert.Same(sprite, pictures.GetCurrentProfilePicture().Icon);
        }

        // D30: while a commander ability upgrades, the arsenal's HUD bar shows its progress and time left; it hides when none upgrades.
        [Fact]
        public void ArsenalBarFollowsAbilityUpgrade()
        {
            GameData data = Boot(500, 50);
            Screen<HUDScreen>();
            var hud = new GameObject("arsenal_hud", typeof(RectTransform));
            foreach (string id in new[] { "bar_special:ProgressBarHUDComponent", "time_remaining_special:Text", "special_bar_root:Transform", "special_icon:Image" })
            {
                string[] parts = id.Split(':');
                var child = new GameObject(parts[0], typeof(RectTransform));
                child.transform.SetParent(hud.transform, false);
                if (parts[1] == "ProgressBarHUDComponent") new GameObject("progress_image", typeof(UnityEngine.UI.Image)).transform.SetParent(child.transform, false);
                if (parts[1] != "Transform") child.AddComponent(Type.GetType("UnityEngine.UI." + parts[1] + ", UnityEngine") ?? typeof(ProgressBarHUDComponent));
            }
            var arsenal = new GameObject("arsenal");
            arsenal.SetActive(false);
            Set(arsenal.AddComponent<HUDWorldSpaceAnchor>(), "_UIPrefab", hud);
            var bar = arsenal.AddComponent<HUDBuildingSpecialProgressBarArsenal>();
            arsenal.SetActive(true);
            EngineLoop.Step();
            Transform shown = arsenal.GetComponent<HUDWorldSpaceAnchor>().UIPrefabInstance.transform;
            Assert.False(bar.enabled);
            Assert.False(shown.Find("special_bar_root").gameObject.activeSelf);

            data.ArsenalBuildingDataHandler.GetCommanderAbilityHandler(0).Upgrade();
            EngineLoop.Step(150f);
            EngineLoop.Step();
            Assert.True(shown.Find("special_bar_root").gameObject.activeSelf);
            Assert.Equal(0.25f, shown.Find("bar_special/progress_image").GetComponent<UnityEngine.UI.Image>().fillAmount, 2);
            Assert.Equal(UnityGuiUtils.GetFormattedTimeString(449), shown.Find("time_remaining_special").GetComponent<UnityEngine.UI.Text>().text);
        }

        // D36: a watched ad starts the hospital's healing boost: while it runs a soldier heals in 70% of the time.
        [Fact]
        public void WatchedAdBoostsHealingTime()
        {
            GameData data = Boot(500, 50, Hospital());
            SoundManager();
            Application.platform = RuntimePlatform.Android;
            try
            {
                Create<ThreadingHelper>();
                Create<AdsManager>();
                Create<AdsPlayer>();
                EngineLoop.Step();
                Supersonic.Agent.ProvideAd(true);
                UnitCreationBoostDataHandler boost = data.HospitalDataHandler.HealingBoost;
                boost.ActivateBoost();
                ConfirmPurchase();
                Assert.True(boost.IsBoostActive());
                Assert.False(boost.CanActivateBoost());
                data.RiflemanDataHandler.Debug_InjureSoldiers(1);
                data.HospitalDataHandler.StartHealingSoldier(data.RiflemanDataHandler);
                Assert.Equal(42f, data.HospitalDataHandler.GetRemainingSecondsToHeal(0), 0);
            }
            finally
            {
                Application.platform = RuntimePlatform.LinuxPlayer;
            }
        }
    }
}
