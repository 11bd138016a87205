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
        /// <summary>
        /// Static and non-public fields are included, so Set reaches private singletons and static
        /// caches as well as instance fields.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        internal static void Set(object target, string field, object value)
        {
            // A Type target sets a static field. Base types are walked because DeclaredOnly finds
            // only fields declared on that type itself, and private fields of a base class are not
            // returned through a derived one.
            for (Type t = target as Type ?? target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Any | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target is Type ? null : target, value); return; }
            }
            // A renamed or removed field fails the test here instead of being skipped.
            throw new MissingFieldException(field);
        }

        internal static T Handler<T>(Action<T> fill = null) where T : ScriptableObject
        {
            var handler = ScriptableObject.CreateInstance<T>();
            fill?.Invoke(handler);
            return handler;
        }

        internal static SoftCurrency Sc(int coins, int resources) { return new SoftCurrency { _Coins = coins, _Resources = resources }; }

        // A screen as its prefab holds it, under the UI root: children named by its component ids.
        internal static T Screen<T>(params string[] ids) where T : Component
        {
            // An existing UI root is reused; one is created only when none exists, so BaseScene
            // can rely on UIRoot.Get() after Boot.
            UIRoot root = UIRoot.Get();
            if (root == null) root = new GameObject("ui_root", typeof(RectTransform)).AddComponent<UIRoot>();
            var go = new GameObject(typeof(T).Name, typeof(RectTransform));
            go.transform.SetParent(root.transform, false);
            foreach (string id in ids)
            {
                // Each id is "name:Type"; an id without a colon throws on parts[1].
                string[] parts = id.Split(':');
                // Type.GetType returns null when a type is not found, so UnityEngine.UI is tried
                // first, then UnityEngine, then any game type of that simple name; First throws if
                // none matches.
                var child = new GameObject(parts[0], Type.GetType("UnityEngine.UI." + parts[1] + ", UnityEngine") ?? Type.GetType("UnityEngine." + parts[1] + ", UnityEngine") ?? typeof(UIRoot).Assembly.GetTypes().First(t => t.Name == parts[1]));
                child.transform.SetParent(go.transform, false);
            }
            // The component is added last, once all named children exist, since on an active
            // object it starts at once.
            return go.AddComponent<T>();
        }

        // The shipped arsenal: its three commander abilities, two levels each (the first unlocked with arsenal level 1).
        internal static ArsenalBuildingDataHandler Arsenal()
        {
            return Resources.Load<GameData>("GameData/game_data").ArsenalBuildingDataHandler;
        }

        // The shipped game data as the game loads it, the player starting with the given currency and any handler given in its
        // place (then OnEnable); the save on the App's object, with the HQ and the arsenal at level 1.
        internal static GameData Boot(int coins, int hardCurrency, params ScriptableObject[] extra)
        {
            // Clears the cached instance so Get loads the data anew instead of handing back what
            // an earlier test changed.
            Set(typeof(GameDataBase), "_Instance", null);
            GameData data = GameData.Get();
            // Start values are set before OnEnable runs below, so initialization takes them in;
            // coins and resources both start at the given amount.
            data.PlayerDataHandler._StartValues = new PlayerDataHandler.StartValues { _HardCurrency = hardCurrency, _SoftCurrency = Sc(coins, coins) };
            foreach (ScriptableObject handler in extra)
            {
                // Each extra replaces the one GameData field of exactly its type; First throws
                // when no field has that type.
                typeof(GameData).GetFields(Any).First(f => f.FieldType == handler.GetType()).SetValue(data, handler);
            }
            // OnEnable is run again so the replaced handlers and start values are used.
            typeof(GameData).GetMethod("OnEnable", Any).Invoke(data, null);

            var app = new GameObject("App");
            app.AddComponent<App>();
            app.AddComponent<Cloud>();
            // Both levels are stored before GameSaveController is added, so the save holds them
            // when it starts.
            PlayerPrefs.SetString("Headquarters/BuildingLevel", "1");
            PlayerPrefs.SetString("Arsenal/BuildingLevel", "1");
            app.AddComponent<GameSaveController>();
            app.AddComponent<PlayerDataController>();
            new GameObject("GamePurchaseManager").AddComponent<GamePurchaseManager>();
            // Purchase flows open this message box and use these named children.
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
            // 1500 start coins are capped by the level-1 HQ storage of 1000.
            Assert.Equal(1000, player.Coins);
            Assert.Equal(1000, player.MaxCoins);
            // 1200 exceeds the 1000 held, so nothing is spent; 400 coins and 100 resources then
            // leave 600 and 900.
            Assert.False(player.SpendSoftCurrency(Sc(1200, 0)));
            Assert.True(player.SpendSoftCurrency(Sc(400, 100)));
            Assert.Equal((600, 900), (player.Coins, player.Resources));
            // PlayerPrefs holds save values as strings.
            Assert.Equal("600", PlayerPrefs.GetString(PlayerDataHandler._CoinsSaveKey));
        }

        // C4: a soft-currency purchase short of coins offers the missing coins for hard currency; confirming buys them and pays.
        [Fact]
        public void MissingSoftCurrencyIsOfferedForHardCurrency()
        {
            GameData data = Boot(100, 50);
            bool? result = null;
            // 100 coins against 400 leaves 300 to buy. HC drops from 50 to 47, so those 300 coins
            // cost 3 HC, and all 400 are then spent.
            GamePurchaseManager.Get().PurchaseForSoftCurrency(Sc(400, 0), r => result = r);
            var box = GamePurchaseMessageBoxScreen.Get();
            // These frames let the box open; the callback stays unset until a button is pressed.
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
            // The upgrade costs 100 coins (500 to 400). Finishing at once costs 10 HC (50 to 40)
            // and gives 40 experience.
            ability.Upgrade();
            Assert.True(ability.IsUpgrading());
            Assert.Equal(400, data.PlayerDataHandler.Coins);
            Assert.False(data.ArsenalBuildingDataHandler.GetCommanderAbilityHandler(1).CanUpgradeNow());
            ability.InstantFinishUpgrade();
            // The level is gained on the next frame, not inside InstantFinishUpgrade.
            EngineLoop.Step();
            Assert.Equal(2, ability.CurrentLevel);
            Assert.Equal(40, data.PlayerDataHandler.HardCurrency);
            Assert.Equal(40, data.PlayerDataHandler.Experience);
        }
    

        // B27: the first two missions are open, the next unlocks once the one before has a star; stars by time, reward split per star.
        [Fact]
        public void MissionUnlockChainAndStarRewards()
        {
            GameData data = Boot(0, 0);
            List<MissionConfiguration> missions = data.MissionDatabaseHandler._MissionSets[0]._MissionConfigurationList.Take(4).ToList();

            // The first two missions start unlocked; the third and fourth are locked.
            Assert.Equal(new[] { false, false, true, true }, missions.Select(m => m.IsLocked));
            // A time of 25 s gives three stars, and 60 s gives two.
            Assert.Equal(3, missions[1].CalcStarCountForTime(25));
            Assert.Equal(2, missions[1].CalcStarCountForTime(60));
            // Stars pay their share of the reward: 550 coins for the first two, then 450 more for
            // the third once two are recorded.
            Assert.Equal(550, missions[1].CalculateRewardForNewStarsCount(2)._Coins);
            missions[1].SetPlayerStarResult(2);
            // A worse later result does not lower the recorded best of 2.
            missions[1].SetPlayerStarResult(1);
            Assert.Equal(2, missions[1].GetPlayerStarResult());
            Assert.Equal(450, missions[1].CalculateRewardForNewStarsCount(3)._Coins);
            // The star on mission 2 unlocks mission 3 only.
            Assert.Equal(new[] { false, false, false, true }, missions.Select(m => m.IsLocked));
            missions[2].Open();
            Assert.True(data.MissionDatabaseHandler.IsMissionOpened(missions[2]));
            // Open on a still-locked mission leaves it closed.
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
            // The totals are 100 XP, 1000 SC and 500 score, against a time limit of 60 s and a CP
            // limit of 10.
            Set(mission, "_TotalMissionRewards", new MissionData.MissionRewards { _XP = 100, _SC = 1000, _Score = 500 });
            var stats = new MissionStats();

            // Won at the 60 s limit using 20 CP, twice the CP limit, the mission pays 850 SC, 85
            // XP and 425 score, which is 85% of each total; the high score becomes 425.
            var reward = new MissionReward(true, 60, 20, mission, stats);
            Assert.Equal((850, 85, 425), (reward.SC, reward.XP, reward.Score));
            Assert.Equal(425, stats._HighScore);
            // The same result again pays no SC or XP, since every star share it earns is already
            // paid; the score is still given.
            var again = new MissionReward(true, 60, 20, mission, stats);
            Assert.Equal((0, 0, 425), (again.SC, again.XP, again.Score));
            // A lost mission scores nothing.
            Assert.Equal(0, new MissionReward(false, 10, 1, mission, stats).Score);
        }
    

        // A44, B27: the shipped game data holds the handlers, the offline save initializes them all, and the campaign,
        // holding every mission the code names, opens one mission after another from the intro on.
        [Fact]
        public void ShippedGameDataInitializesAndItsCampaignUnlocksFromIntro()
        {
            var data = Resources.Load<GameData>("GameData/game_data");
            // Every GameDataHandlerBase field of the shipped asset must be filled.
            Assert.DoesNotContain(typeof(GameData).GetFields(Any).Where(f => typeof(GameDataHandlerBase).IsAssignableFrom(f.FieldType)), f => f.GetValue(data) == null);
            var errors = new List<string>();
            // Anything logged above a warning counts as an error.
            Application.logMessageReceived += (message, stack, type) => { if (type != LogType.Log && type != LogType.Warning) errors.Add(message); };
            // Adding the save controller to the App's object initializes the data.
            new GameObject("App").AddComponent<App>().gameObject.AddComponent<GameSaveController>();
            Assert.True(data.DataInitialized);
            Assert.Empty(errors);

            List<MissionConfiguration> campaign = data.MissionDatabaseHandler._MissionSets.SelectMany(s => s._MissionConfigurationList).ToList();
            Assert.Equal("intro", campaign[0].MissionID);
            // Subset checks that the campaign holds these IDs; it may hold more.
            Assert.Subset(campaign.Select(m => m.MissionID).ToHashSet(), new HashSet<string> { "intro", "1.1", "1.4", "1.5" });
            // In the loop below each mission must already be unlocked when reached, before its own
            // star is set, so each unlocks from the star of the one before.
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
            // Dumps live in SaveData under persistentDataPath and are named without the .json
            // extension.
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
            // A dump with no file is refused.
            Assert.False(save.LoadGameSaveDump("missing"));
        }

        // The shipped rifleman barracks at level 1 with its soldiers (capacity 5, heal 60 s for 100 coins) and two-bed hospital, the save holding the given speed-up mode.
        internal static ScriptableObject[] Hospital(HospitalBuildingDataHandler.HealingSpeedUpMode mode = HospitalBuildingDataHandler.HealingSpeedUpMode.InstantHeal)
        {
            // Called as Boot's argument, so these levels and the speed-up mode are stored before
            // Boot starts the save; the mode is kept as its int value.
            PlayerPrefs.SetString("Hospital/BuildingLevel", "1");
            PlayerPrefs.SetString("Rifleman/BuildingLevel", "1");
            PlayerPrefs.SetString("Hospital/HealingSpeedUpMode", ((int)mode).ToString());
            GameData data = GameData.Get();
            return new ScriptableObject[] { data.HospitalDataHandler, data.RiflemanBuildingDataHandler, data.RiflemanDataHandler };
        }

        // C8: an injured soldier takes a bed for coins, cancelling refunds half; a bed heals at once for hard currency.
        [Fact]
        public void HospitalHealsForCoinsRefundsHalfAndInstantHealsForHardCurrency()
        {
            GameData data = Boot(500, 50, Hospital());
            HospitalBuildingDataHandler hospital = data.HospitalDataHandler;
            RiflemanDataHandler rifleman = data.RiflemanDataHandler;
            SoundManager();
            // Two soldiers are injured, so one remains after the instant heal below.
            rifleman.Debug_InjureSoldiers(2);
            // A bed costs 100 coins (500 to 400) and heals in 60 s.
            hospital.StartHealingSoldier(rifleman);
            Assert.True(hospital.IsBedOccupied(0));
            Assert.Equal(400, data.PlayerDataHandler.Coins);
            Assert.Equal(60f, hospital.GetRemainingSecondsToHeal(0), 0);
            // Cancelling refunds half, 50 coins, leaving 450.
            hospital.CancelHealingSoldier(0);
            Assert.False(hospital.IsBedOccupied(0));
            Assert.Equal(450, data.PlayerDataHandler.Coins);

            hospital.StartHealingSoldier(rifleman);
            // The instant heal goes through the purchase box; once confirmed it costs 1 HC (50 to
            // 49).
            hospital.InstantHealSoldier(0);
            ConfirmPurchase();
            Assert.False(hospital.IsBedOccupied(0));
            Assert.Equal(1, rifleman.InjuredSoldiers);
            Assert.Equal(49, data.PlayerDataHandler.HardCurrency);
        }

        // The shipped cover factory at level 1 (two slots, half refunded) with 1x1 covers at the given level (at 1 capacity 3, 600 s for 100 coins) and the sound manager.
        internal static GameData CoverFactory(HospitalBuildingDataHandler.HealingSpeedUpMode mode = HospitalBuildingDataHandler.HealingSpeedUpMode.InstantHeal, int coverLevel = 1)
        {
            PlayerPrefs.SetString("Cover/BuildingLevel", "1");
            PlayerPrefs.SetString("Cover1x1/BuildingLevel", coverLevel.ToString());
            // The helper's static list is cleared so it is built again from this test's data.
            Set(typeof(CoverDataHandlerHelper), "_CoverDataHandlerList", null);
            // The mode is stored with the hospital's settings, and cover speed-ups follow it.
            GameData data = Boot(500, 50, Hospital(mode));
            SoundManager();
            return data;
        }

        // The sound manager with its GUI audio source, which the start of healing and cover creation plays a click on.
        internal static void SoundManager()
        {
            var sound = new GameObject("SoundManager");
            // Inactive while its private fields are set, so the manager starts only once its mixer
            // and GUI source are in place.
            sound.SetActive(false);
            var manager = sound.AddComponent<TCSoundManager>();
            Set(manager, "_MasterMixer", new UnityEngine.Audio.AudioMixer());
            Set(manager, "_GuiSoundSourcePrefab", new GameObject("gui_audio", typeof(AudioSource), typeof(SharedAudioSource)));
            sound.SetActive(true);
        }

        internal static void ConfirmPurchase()
        {
            GamePurchaseMessageBoxScreen.Get().transform.Find("purchase_button").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            // One frame lets the confirmed purchase take effect.
            EngineLoop.Step();
        }

        // D26: covers queue in the factory's slots for coins, create-all fills the free slots, cancelling refunds half.
        [Fact]
        public void CoverFactoryQueuesCoversForCoinsAndRefundsHalfOnCancel()
        {
            GameData data = CoverFactory();
            CoverInstituteBuildingDataHandler factory = data.CoverBuildingDataHandler;
            // One cover costs 100 coins (500 to 400) and takes slot 0.
            factory.CreateCover(data.Cover1x1DataHandler);
            Assert.Equal("Cover1x1", factory.GetCreatingCoverID(0));
            Assert.Equal(400, data.PlayerDataHandler.Coins);
            // Create-all fills the one slot left: two covers, no free slot, 300 coins.
            factory.CreateAllCovers(data.Cover1x1DataHandler);
            Assert.Equal((2, 0, 300), (factory.CalculateCurrentlyCreatedCoversCount(), factory.GetNumberOfFreeSlots(), data.PlayerDataHandler.Coins));
            // Cancelling refunds half of 100, leaving 350.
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
            // In the default instant mode this changes nothing: 600 s remain.
            factory.ReduceCoverCreationTimeForHC();
            Assert.Equal(600f, factory.GetCreatingCoverTimer(0).GetRemainingTimeSecons(), 0);
            factory.InstantlyFinishCoverCreation(0);
            // Finishing at once costs 5 HC (50 to 45) and adds the cover to the created count.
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
            // Android is set for the ads; the finally block restores the test platform for later
            // tests.
            Application.platform = RuntimePlatform.Android;
            try
            {
                Create<ThreadingHelper>();
                Create<AdsManager>();
                Create<AdsPlayer>();
                // One frame lets the ads components start.
                EngineLoop.Step();
                factory.CreateCover(data.Cover1x1DataHandler);
                // With a skipped ad, the confirmed offer leaves 600 s.
                Supersonic.Agent.ProvideAd(false);
                factory.ReduceCoverCreationTimeByWatchingAds();
                ConfirmPurchase();
                Assert.Equal(600f, factory.GetCreatingCoverTimer(0).GetRemainingTimeSecons(), 0);
                // A watched ad cuts the 600 s left to 400.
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
            // Three soldiers are injured against two beds.
            data.RiflemanDataHandler.Debug_InjureSoldiers(3);
            for (int i = 0; i < 3; i++)
            {
                hospital.StartHealingSoldier(data.RiflemanDataHandler);
            }
            // The third start is not placed: two heal while the premium bed offer waits.
            Assert.Equal(2, hospital.CalcHealedSoldiersCount());
            // The premium bed costs 10 HC (50 to 40) and raises capacity to three; it can be
            // bought only once.
            ConfirmPurchase();
            Assert.Equal((3, 40), (hospital.CurrentHealCapacity, data.PlayerDataHandler.HardCurrency));
            Assert.False(hospital.HealingSlotsDataHandler.CanPurchasePremiumSlot());
            // The third soldier now gets the new bed.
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
            // The level-1 HQ has 10 command points; its listed values are 1000, 1000 and 10.
            Assert.Equal(10, hq.CurrentPlayerCommandPoints);
            Assert.Equal(new[] { 1000f, 1000f, 10f }, hq.GetGUIProperties(1).Select(p => p._Value));
            // The upgrade rows to level 2 run from 1000 to 2000, with 4000 as the max-level value;
            // the fourth row reaches 20.
            BuildingUpgradeGUIProperty[] rows = hq.GetUpgradeGUIProperties(2).ToArray();
            Assert.Equal(4, rows.Length);
            Assert.Equal((1000f, 2000f, 4000f), (rows[0]._PreviousLevelBaseValue, rows[0]._CurrentLevelBaseValue, rows[0]._MaxLevelBaseValue));
            Assert.Equal(20f, rows[3]._CurrentLevelBaseValue);
        }

        // B55: the engineer barracks at level 2 size the engineers by their level; the skill tree opens at its shipped skills' level and unlocks once, saved.
        [Fact]
        public void EngineerBarracksUnlockSkillTreeAtItsSkillsLevel()
        {
            // Set before Boot so the save starts with the engineer barracks at level 2.
            PlayerPrefs.SetString("Engineer/BuildingLevel", "2");
            GameData data = Boot(0, 0);
            Assert.Equal(3, data.EngineerDataHandler.SoldierCapacity);
            ContentLockDataHandler skillTreeLock = data.EngineerBuildingDataHandler.SkillTreeLockDataHandler;
            Assert.Equal(2, skillTreeLock.UnlockLevel);
            Assert.True(skillTreeLock.CanBeUnlocked());
            skillTreeLock.Unlock();
            Assert.True(skillTreeLock.IsUnlocked);
            Assert.False(skillTreeLock.CanBeUnlocked());
            // The lock saves under this key exactly as written.
            Assert.Equal("1", PlayerPrefs.GetString("RifflemanBuilding/SkillTreeLock"));
        }
            // The base in its base mode and the upgrade screen's purchase settings, as the base scene holds them.
        public override void Dispose()
        {
            // BaseScene sets this static instance; it is cleared so it does not carry into the
            // next test.
            Set(typeof(MilitaryBaseUpgradeBuildingScreen), "_Instance", null);
            base.Dispose();
        }

        internal static void BaseScene()
        {
            // This needs the UI root that Boot creates, so BaseScene runs after Boot.
            var fade = new GameObject("FadeScreen", typeof(RectTransform));
            fade.transform.SetParent(UIRoot.Get().transform, false);
            Set(fade.AddComponent<FadeScreenColorTransition>(), "_FadeImage", new GameObject("fade_image").AddComponent<UnityEngine.UI.Image>());
            fade.AddComponent<FadeScreen>();
            Create<GameController>();
            Create<RateApplicationController>();
            Create<MilitaryBaseController>();
            var screen = new GameObject("MilitaryBaseUpgradeBuildingScreen");
            // The upgrade screen is left inactive and registered as the singleton directly.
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
            // Upgrading the HQ to level 2 costs 500 coins and 200 resources, taking 500 each to 0
            // and 300.
            hq.UpgradeBuilingLevel();
            Assert.True(hq.IsUpgrading);
            Assert.Equal((0, 300), (data.PlayerDataHandler.Coins, data.PlayerDataHandler.Resources));
            hq.InstantFinishUpgrade();
            // The level arrives on the next frame; 1 HC is paid and storage doubles to 2000.
            EngineLoop.Step();
            Assert.Equal(2, hq.BuildingLevel);
            Assert.Equal(49, data.PlayerDataHandler.HardCurrency);
            Assert.Equal(2000, data.PlayerDataHandler.MaxCoins);
            Assert.Equal("2", PlayerPrefs.GetString("Headquarters/BuildingLevel"));
        }

        // A47: the barracks' skill tree stays locked below its level; the barracks reaching it (commander level 2 from the save's 100 XP) announces it can be unlocked.
        [Fact]
        public void ContentLockOpensWhenItsBuildingReachesTheLevel()
        {
            BaseScreenTests.TurretsInSave();
            GameData data = Boot(500, 50, Hospital());
            BaseScene();
            ContentLockDataHandler skillTreeLock = data.RiflemanBuildingDataHandler.SkillTreeLockDataHandler;
            bool announced = false;
            skillTreeLock._OnCanBeUnlocked += () => announced = true;
            // Below the barracks' required level, Unlock leaves the lock closed.
            skillTreeLock.Unlock();
            Assert.False(skillTreeLock.IsUnlocked);
            data.RiflemanBuildingDataHandler.UpgradeBuilingLevel();
            Assert.True(data.RiflemanBuildingDataHandler.IsUpgrading);
            data.RiflemanBuildingDataHandler.InstantFinishUpgrade();
            // The finished upgrade announces on the next frame that the lock can now be opened.
            EngineLoop.Step();
            Assert.Equal(2, data.RiflemanBuildingDataHandler.BuildingLevel);
            Assert.True(announced);
            skillTreeLock.Unlock();
            Assert.True(skillTreeLock.IsUnlocked);
        }

        // The shipped scrapyard at level 1 (two mission slots, six scouts, 120 coins and 60 scrap an hour; its first mission takes 30 minutes).
        internal static ScrapyardBuildingDataHandler Scrapyard()
        {
            PlayerPrefs.SetString("Scrapyard/BuildingLevel", "1");
            return GameData.Get().ScrapyardDataHandler;
        }

        // C6: at level 2 (three slots, eight scouts, two missions listed) each mission started takes a free slot for its time and another takes
        // its place in the list; with no slot free a start is refused; a mission the save holds as finished pays its coins and scrap and frees its scouts.
        [Fact]
        public void ScrapyardMissionPaysRewardsAndFreesItsScouts()
        {
            // The save holds a level-1 mission in slot 0 whose timer, in Unix seconds, is 10 s in
            // the past, so it counts as finished while still holding its scouts.
            PlayerPrefs.SetString("Scrapyard/OngoingMission/0/MissionIndex", "0");
            PlayerPrefs.SetString("Scrapyard/OngoingMission/0/ScrapyardLevel", "1");
            PlayerPrefs.SetString("Scrapyard/OngoingMission/0/Timer", (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 10).ToString());
            PlayerPrefs.SetString("Scrapyard/BuildingLevel", "2");
            GameData data = Boot(500, 50);
            SoundManager();
            Create<GameplayEventLogger>();
            ScrapyardBuildingDataHandler scrapyard = data.ScrapyardDataHandler;
            EngineLoop.Step();
            // Of eight scouts at level 2, the saved mission holds two, leaving six available.
            Assert.Equal(6, scrapyard.AvailableScoutsCount);
            for (int slot = 1; slot < 3; slot++)
            {
                var mission = scrapyard.GetAvailableScoutMissionData(0);
                // Each start takes the next free slot, 1 then 2, and runs for the mission's full
                // duration; the list refills with missions not ongoing.
                Assert.Equal(slot, scrapyard.StartScoutMission(0));
                Assert.Equal(mission.MissionDurationSecs, scrapyard.GetOngoingScoutMissionTimer(slot).GetRemainingTimeSecons(), 0);
                Assert.All(new[] { scrapyard.GetAvailableScoutMissionData(0), scrapyard.GetAvailableScoutMissionData(1) }, m => Assert.False(m == null || scrapyard.IsMissionOngoing(m)));
            }
            // Two starts take two scouts each: 6 to 2.
            Assert.Equal(2, scrapyard.AvailableScoutsCount);
            // All three slots are taken, so the start is refused with -1.
            Assert.Equal(-1, scrapyard.StartScoutMission(1));
            scrapyard.CollectRewardsFromMission(0);
            // The finished mission pays 60 coins and 30 scrap (500 to 560 and 530) and returns its
            // two scouts.
            Assert.Equal((560, 530), (data.PlayerDataHandler.Coins, data.PlayerDataHandler.Resources));
            Assert.Equal(4, scrapyard.AvailableScoutsCount);
        }

        // A44: the registry holds the handlers by kind; re-initializing reads levels anew from the save; a second initialize is refused.
        [Fact]
        public void GameDataRegistryReinitializesFromTheSave()
        {
            GameData data = Boot(1500, 0);
            Assert.Equal(16, data.GetBuildingDataHandlersCount());
            Assert.Same(data.PlayerDataHandler, data.GetDataHandler<PlayerDataHandler>("PlayerData"));
            GameSaveController.Get().SetInt("Headquarters/BuildingLevel", 2);
            // Already-initialized data refuses a second InitializeGameData, so the HQ stays at
            // level 1 although the save holds 2.
            data.InitializeGameData();
            Assert.Equal(1, data.HeadquartersBuildingDataHandler.BuildingLevel);
            // Reinitializing reads the save again: HQ level 2 with storage 2000.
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
            // Every handler but PlayerData is hashed.
            Assert.Equal(data.AllDataHandlers.Count - 1, hashes.Count);
            Assert.DoesNotContain("PlayerData", hashes.Keys);
            Assert.Equal(hq.ComputeHash(), hashes[hq.GameDataTypeID]);
            // The replacement depends on ToJson writing exactly "_BuildTime": 60, with that
            // spacing; otherwise the JSON is unchanged and the check below fails.
            Assert.True(GameDataHandlerBase.PopulateFromJson(hq, hq.ToJson().Replace("\"_BuildTime\": 60,", "\"_BuildTime\": 900,")));
            Assert.Equal(900, hq.TimeToUpgradeToNextLevel);
            Assert.NotEqual(hashes[hq.GameDataTypeID], hq.ComputeHash());
            Assert.False(GameDataHandlerBase.PopulateFromJson(hq, ""));
        }
        // The workshop at level 1 (of two) and the mine at level 1, whose level 2 needs workshop 1 (600 s, 100 coins) and an added level 3 workshop 2.
        static GameData Workshop(int coins, int hardCurrency)
        {
            // Set before Boot so the save holds them at start.
            PlayerPrefs.SetString("Workshop/BuildingLevel", "1");
            PlayerPrefs.SetString("Emplacement/TrapMine/Level", "1");
            // The added level 3 needs workshop level 2, so after one upgrade the mine waits on a
            // workshop still at 1.
            GameData data = Boot(coins, hardCurrency);
            ((List<TrapMineDataHandler.TrapMineLevelData>)typeof(TrapMineDataHandler).GetField("_TrapLevelData", Any).GetValue(data.TrapMineDataHandler))
                .Add(new TrapMineDataHandler.TrapMineLevelData { _RequiredWorkshopBuildingLevel = 2 });
            return data;
        }

        // A40: an emplacement upgrades in the workshop for coins on a timer, finishes for hard currency; the next level waits for the workshop's.
        [Fact]
        public void WorkshopUpgradesEmplacementUntilWorkshopLevelLocksIt()
        {
            GameData data = Workshop(500, 50);
            TrapMineDataHandler mine = data.TrapMineDataHandler;
            // The upgrade costs 100 coins (500 to 400) and occupies the workshop.
            Assert.True(mine.Upgrade());
            Assert.True(data.WorkshopBuildingDataHandler.IsEmplacementUpgrading());
            Assert.Equal(400, data.PlayerDataHandler.Coins);
            // Finishing at once costs 10 HC (50 to 40); the level arrives on the next frame and is
            // saved.
            mine.InstantFinishUpgrade();
            EngineLoop.Step();
            Assert.Equal((2, 40), (mine.CurrentLevel, data.PlayerDataHandler.HardCurrency));
            Assert.Equal("2", PlayerPrefs.GetString("Emplacement/TrapMine/Level"));
            // Level 3 needs workshop 2 while the workshop is at 1.
            Assert.False(mine.Upgrade());
            Assert.Equal(2, mine.GetUnlockLevel());
        }

        // C12: the workshop lists the game data's emplacements it upgrades and finds the one its next level unlocks.
        [Fact]
        public void WorkshopListsItsEmplacements()
        {
            GameData data = Workshop(0, 0);
            WorkshopBuildingDataHandler workshop = data.WorkshopBuildingDataHandler;
            // These are the same handlers in the same order as the game data's emplacements, and
            // the turret list is their turret subset.
            Assert.Equal(data.AllDataHandlers.Values.OfType<EmplacementDataHandlerBase>(), workshop.EmplacementList);
            Assert.Equal(workshop.EmplacementList.OfType<TurretDataHandlerBase>(), workshop.TurrentList);
            Assert.Same(data.TurretMachinegunDataHandler, workshop.FindEmplacementUnlockedOnLevel(1));
            Assert.True(workshop.CanStartEmplacementUpgrade());
        }
            // B31: the 30-day rations, once bought, can be collected today and not bought again while running; a save whose days are over clears them.
        [Fact]
        public void ArmySurplusRunsItsDaysAndExpires()
        {
            GameData data = Boot(0, 0);
            ArmySurplusShopItemDataHandler rations = data.PurchaseDataHandler._ArmySurplusShopItemDataHandler;
            // A second purchase is refused while the rations run.
            Assert.True(rations.ExecutePurchase());
            Assert.False(rations.ExecutePurchase());
            Assert.Equal(1, rations.CalculateCurrentDay());
            Assert.True(rations.CanCollectReward());
            Assert.Equal(135, rations.HCRewardPerDay);
            // The start time is moved 31 days back, past the 30 days, so reinitializing clears the
            // rations and they can be bought again.
            GameSaveController.Get().SetDouble("ArmySurplusEffect/StartTime", DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 31 * 86400);
            data.ReinitializeGameData();
            Assert.False(rations.IsRunning());
            Assert.True(rations.ExecutePurchase());
        }
            // A41: soldier stats follow the barracks level, raised by the hospital's HP and the arsenal's damage bonus; the injured count is kept in the save and never exceeds the soldiers.
        [Fact]
        public void SoldierStatsTakeBuildingBonusesAndInjuriesPersist()
        {
            GameData data = Boot(0, 0, Hospital());
            // With a hospital HP bonus of 0.5 and an arsenal damage bonus of 0.25, base damage 40
            // becomes 50 and health reads 150.
            data.HospitalDataHandler.GetBuildingLevelData(1)._TroopHPBonus = 0.5f;
            data.RiflemanDataHandler.GetSoldierLevelDataBase(1)._SoldierDamage = 40;
            data.ArsenalBuildingDataHandler._BuildingLevelData[0]._TroopDamageBonus = 0.25f;
            // One injury is saved and survives the reinitialize.
            data.RiflemanDataHandler.OnSoldierInjured();
            data.ReinitializeGameData();
            RiflemanDataHandler rifleman = data.RiflemanDataHandler;
            Assert.Equal((150, 50), (rifleman.CurrentSoldierProperties._Health, rifleman.CurrentSoldierProperties._Damage));
            // Of five soldiers at level 1, one is injured and four are healthy.
            Assert.Equal((1, 4), (rifleman.InjuredSoldiers, rifleman.HealthySoldiers));
            // Injuring more soldiers than are healthy stops at all five.
            rifleman.Debug_InjureSoldiers(10);
            Assert.Equal(5, rifleman.InjuredSoldiers);
        }

        // A42: created covers count in the save against the cover's capacity, those in the factory too; the factory's HP bonus raises them; the count stays at or above zero.
        [Fact]
        public void CreatedCoversCountAgainstCapacity()
        {
            GameData data = CoverFactory();
            Cover1x1DataHandler cover = data.Cover1x1DataHandler;
            // Two created plus one in the factory fill the capacity of 3: one free to hold, none
            // free to create.
            cover.ChangeCreatedCoversCount(2);
            data.CoverBuildingDataHandler.CreateCover(cover);
            Assert.Equal((2, 1, 0), (cover.GetCreatedCoversCount(), cover.CalcFreeCoverCapacity(), cover.CalcFreeNotCreatedCoverCapacity()));
            Assert.Equal("2", PlayerPrefs.GetString(cover.GetCreatedCoversCountSaveKey()));
            // A factory HP bonus of 0.5 gives 75 max health, so the cover's base is 50.
            data.CoverBuildingDataHandler.CurrentBuildingData._CoverHPBonus = 0.5f;
            cover.OnCoverFactoryPropertiesUpdated();
            Assert.Equal(75f, cover.GetMaxHealth);
            // Lowering the count by more than it holds stops at 0.
            cover.ChangeCreatedCoversCount(-5);
            Assert.Equal(0, cover.GetCreatedCoversCount());
        }

        // A46: the commander's picture is a soldier portrait in a frame its barracks level unlocks (the others listed as locked), the rifleman's
        // in the level-0 frame until one is chosen; a chosen one is saved, a hash naming no soldier refused.
        [Fact]
        public void ProfilePictureFrameNeedsTheSoldiersLevel()
        {
            GameData data = Boot(0, 0, Hospital());
            // Errors are captured to check that only the refused hash logs one.
            var errors = BaseScreenTests.CaptureLog(LogType.Error);
            CommanderProfilePicture pictures = data.PlayerDataHandler.CommanderProfilePictureHandler;
            Assert.Equal(0, pictures.GetCurrentProfilePicture().AvailableAtLevel);
            List<CommanderProfilePicture.ProfilePictureData> all = pictures.GetAllProfilePictures();
            // At barracks level 1, two of the three rifleman frames are open.
            Assert.Equal(new[] { true, true, false }, all.Where(p => p.Hash.StartsWith("SH.Rifleman.")).Select(p => p.PrerequisitesMet));
            Assert.False(pictures.SetProfilePicture("SH.Sniper.1"));
            Assert.True(pictures.SetProfilePicture("SH.Rifleman.1"));
            Assert.Equal("SH.Rifleman.1", PlayerPrefs.GetString(CommanderProfilePicture._ProfilePictureSaveKey));
            // The chosen picture uses the rifleman's standard sprite.
            Assert.Same(data.RiflemanDataHandler.SoldierStandardSprite, pictures.GetCurrentProfilePicture().Icon);
            Assert.Equal(new[] { "CommanderProfilePicture: Profile picture hash is wrong!" }, errors);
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
            // Inactive while its HUD prefab is set, so the anchor builds its instance from it on
            // activation.
            arsenal.SetActive(false);
            Set(arsenal.AddComponent<HUDWorldSpaceAnchor>(), "_UIPrefab", hud);
            var bar = arsenal.AddComponent<HUDBuildingSpecialProgressBarArsenal>();
            arsenal.SetActive(true);
            EngineLoop.Step();
            Transform shown = arsenal.GetComponent<HUDWorldSpaceAnchor>().UIPrefabInstance.transform;
            // With no upgrade running, the bar is disabled and its root hidden.
            Assert.False(bar.enabled);
            Assert.False(shown.Find("special_bar_root").gameObject.activeSelf);

            data.ArsenalBuildingDataHandler.GetCommanderAbilityHandler(0).Upgrade();
            // The upgrade is 150 s in; 0.25 done means about 600 s in all. The next frame updates
            // the bar and leaves the text at 449 s.
            EngineLoop.Step(150f);
            EngineLoop.Step();
            Assert.True(shown.Find("special_bar_root").gameObject.activeSelf);
            Assert.Equal(0.25f, shown.Find("bar_special/progress_image").GetComponent<UnityEngine.UI.Image>().fillAmount, 2);
            Assert.Equal(UnityGuiUtils.GetFormattedTimeString(449), shown.Find("time_remaining_special").GetComponent<UnityEngine.UI.Text>().text);
        }

        // D36: the hospital's boost offer names itself and its bonus; the watched ad starts the boost: while it runs a soldier heals in 70% of the time.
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
                Transform box = GamePurchaseMessageBoxScreen.Get().transform;
                Assert.Equal(("Healing boost", "Watch a short video to heal faster for a while?", "+30% for 30 min"),
                    (box.Find("header_label").GetComponent<UnityEngine.UI.Text>().text, box.Find("message_label").GetComponent<UnityEngine.UI.Text>().text, box.Find("purchase_button_label").GetComponent<UnityEngine.UI.Text>().text));
                // Confirming with an ad ready starts the boost, and it cannot be started again
                // while it runs.
                ConfirmPurchase();
                Assert.True(boost.IsBoostActive());
                Assert.False(boost.CanActivateBoost());
                data.RiflemanDataHandler.Debug_InjureSoldiers(1);
                data.HospitalDataHandler.StartHealingSoldier(data.RiflemanDataHandler);
                // A 60 s heal takes 42 s under the +30% boost, 70% of the time.
                Assert.Equal(42f, data.HospitalDataHandler.GetRemainingSecondsToHeal(0), 0);
            }
            finally
            {
                Application.platform = RuntimePlatform.LinuxPlayer;
            }
        }
    }
}
