using System;
using System.Collections.Generic;
using System.Linq;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.BaseScreenTests;

namespace Game.Tests
{
    public class BaseMissionTests : EngineTest
    {
        // Children ("name:Type") as a prefab or scene holds them.
        static void Parts(GameObject go, params string[] children)
        {
            foreach (string child in children)
            {
                // Every entry needs a colon, since an entry without one fails on parts[1].
                string[] parts = child.Split(':');
                // Looks the type up in UnityEngine.UI, then in UnityEngine, then by simple name
                // among the types of the assembly holding UIRoot. First throws when none of the
                // three finds it.
                Type type = Type.GetType("UnityEngine.UI." + parts[1] + ", UnityEngine") ?? Type.GetType("UnityEngine." + parts[1] + ", UnityEngine") ?? typeof(UIRoot).Assembly.GetTypes().First(t => t.Name == parts[1]);
                // RectTransform always comes first. Distinct keeps it once when the part is itself
                // a RectTransform, as in "info_indicator:RectTransform".
                Child(go, parts[0], new[] { typeof(RectTransform), type }.Distinct().ToArray());
            }
        }

        /// <summary>
        /// Shared by the HQ screen and each mission indicator.
        /// </summary>
        static readonly string[] MissionGuiParts = { "mission_name_label:Text", "animator:Animator" };

        // The HQ's screen on the base UI: a paged map holding the shipped campaign with an indicator per mission (the first two open, the second
        // recommended here for commander level 5, the third still locked), the message box and the mission controller; the base's buttons and then the screen open.
        static BuildingScreenHeadquarters Headquarters(out List<MissionConfiguration> missions)
        {
            var database = Resources.Load<GameData>("GameData/game_data").MissionDatabaseHandler;
            MissionConfigurationSet set = database._MissionSets[0];
            missions = set._MissionConfigurationList;
            // This is set before the data boots. It makes mission 1.1 warn in
            // UnderLevelMissionStartsOnlyAfterWarning, whose commander is below level 5.
            Set(missions[1], "_RecommendedPlayerLevel", 5);
            DataTests.Boot(0, 0, database);
            // The tests read the started mission from MissionController.Get().
            Create<MissionController>();
            var root = BaseUi();
            UpgradeUi(root);
            Screen<FadeScreen>(root);
            Screen<MessageBoxScreen>(root, "confirm_button:Button", "cancel_button:Button", "message_text:Text", "message_icon_image:Image");
            var buttons = Screen<MilitaryBaseActionButtonsScreen>(root);
            var screen = Screen<BuildingScreenHeadquarters>(root, "building_info_button:Button", "close_screen_button:Button", "building_level_label:Text", "building_image_gui:BuildingImageGui",
                "building_level_up_button:Button", "start_mission_button:Button", "start_mission_button_label:Text", "current_map_name_label:Text");
            Parts(screen.gameObject, MissionGuiParts);
            var map = Child(screen.gameObject, "map", typeof(RectTransform));
            var content = Child(map, "content", typeof(RectTransform));
            Set(map.AddComponent<PagingScrollRect>(), "_Content", content.GetComponent<RectTransform>());
            // The map's paths follow set and mission IDs. With the shipped set "campaign", the
            // first button is map/content/campaign/intro/indicator/mission_select_button, and the
            // next ones sit under 1.1 and 1.2.
            var setUi = Child(content, set._MissionSetID, typeof(RectTransform));
            var setReference = new MissionSetReference { MissionSet = set };
            foreach (MissionConfiguration mission in missions)
            {
                var indicatorRoot = Child(setUi, mission.MissionID, typeof(RectTransform));
                var indicator = Child(indicatorRoot, "indicator", typeof(RectTransform));
                Parts(indicator, MissionGuiParts.Concat(new[] { "map_image:Image", "info_indicator:RectTransform", "mission_select_button:PressureButton" }).ToArray());
                indicator.AddComponent<BuildingScreenHeadquartersMissionIndicator>();
                // The mission data sits on the indicator's parent, while the indicator is the
                // "indicator" child. That is why the tests' paths pass through it.
                indicatorRoot.AddComponent<BuildingScreenHeadquartersMissionIndicatorRoot>().MissionData = mission;
            }
            Set(setUi.AddComponent<BuildingScreenHeadquartersMissionSet>(), "_MissionSetReference", setReference);
            // The UI is activated whole. Two frames let it start, then the buttons screen and the
            // HQ screen, in that order, each get 30 frames to open.
            root.SetActive(true);
            EngineLoop.RunFrames(2);
            buttons.OpenScreen();
            EngineLoop.RunFrames(30);
            screen.OpenScreen();
            EngineLoop.RunFrames(30);
            return screen;
        }

        // A37: the HQ's map selects the first mission not yet won; a tap on another mission's indicator selects that one,
        // and the start button starts the selected mission's scene.
        [Fact]
        public void HeadquartersSelectsAndStartsMission()
        {
            var screen = Headquarters(out List<MissionConfiguration> missions);
            // No mission is won yet, so the first one, intro, starts selected.
            Assert.Same(missions[0], screen.CurrentlySelectedMissionIndicator.GetCurrentMissionData());
            Assert.Equal("Boot Camp", Find(screen.gameObject, "mission_name_label").GetComponent<Text>().text);
            Assert.Equal(Localisation.Get().GetString("HQ_START_MISSION_UNLOCKED"), Find(screen.gameObject, "start_mission_button_label").GetComponent<Text>().text);

            // intro is already selected, and the tap keeps it.
            Find(screen.gameObject, "map/content/campaign/intro/indicator/mission_select_button").GetComponent<PressureButton>().onClick.Invoke();
            Find(screen.gameObject, "start_mission_button").GetComponent<Button>().onClick.Invoke();

            Assert.Same(missions[0], MissionController.Get().CurrentMissionData);
            // Starting records the mission's ID.
            Assert.Equal("intro", GameData.Get().MissionDatabaseHandler.LastPlayedMissionID);
        }

        // D35: starting a mission recommended for a higher commander level warns first; it starts only once the player confirms.
        [Fact]
        public void UnderLevelMissionStartsOnlyAfterWarning()
        {
            var screen = Headquarters(out List<MissionConfiguration> missions);
            // 1.1 is missions[1], the mission recommended for level 5.
            Find(screen.gameObject, "map/content/campaign/1.1/indicator/mission_select_button").GetComponent<PressureButton>().onClick.Invoke();
            Assert.Same(missions[1], screen.CurrentlySelectedMissionIndicator.GetCurrentMissionData());

            Find(screen.gameObject, "start_mission_button").GetComponent<Button>().onClick.Invoke();
            // Time for the message box to open. The mission stays unstarted until the player
            // confirms.
            EngineLoop.RunFrames(30);
            Assert.Null(MissionController.Get().CurrentMissionData);
            // The message box is a sibling of the HQ screen on the base UI root, named after its
            // type.
            Assert.Equal(Localisation.Get().GetString("LOW_RECOMMENDED_LEVEL_CONFIRMATION"), Find(screen.transform.parent.gameObject, "MessageBoxScreen/message_text").GetComponent<Text>().text);

            Find(screen.transform.parent.gameObject, "MessageBoxScreen/confirm_button").GetComponent<Button>().onClick.Invoke();
            Assert.Same(missions[1], MissionController.Get().CurrentMissionData);
        }

        // D35: a locked mission can be selected on the map but not started: the start button says so and is refused.
        [Fact]
        public void LockedMissionCannotBeStarted()
        {
            var screen = Headquarters(out List<MissionConfiguration> missions);
            // 1.2 is missions[2], which is still locked.
            Find(screen.gameObject, "map/content/campaign/1.2/indicator/mission_select_button").GetComponent<PressureButton>().onClick.Invoke();

            Assert.Same(missions[2], screen.CurrentlySelectedMissionIndicator.GetCurrentMissionData());
            Assert.False(Find(screen.gameObject, "start_mission_button").GetComponent<Button>().interactable);
            Assert.Equal(Localisation.Get().GetString("HQ_START_MISSION_LOCKED"), Find(screen.gameObject, "start_mission_button_label").GetComponent<Text>().text);
        }
            /// <summary>
            /// Shared by the selected-mission card on the screen and the per-mission indicator
            /// prefab, which adds its select button.
            /// </summary>
            static readonly string[] CardParts = { "mission_indicator_animator:Animator", "mission_name_label:Text", "mission_description_label:Text", "mission_duration_value_label:Text", "mission_required_scouts:Text" };

        // A prefab (kept out of the scene under an inactive holder) with the given parts.
        static GameObject Prefab(string name, params string[] parts)
        {
            // The holder stays inactive, so the prefab never wakes. The prefab keeps activeSelf
            // set, so copies placed under an active parent are active.
            var holder = new GameObject("prefabs");
            holder.SetActive(false);
            var prefab = Child(holder, name, typeof(RectTransform));
            Parts(prefab, parts);
            return prefab;
        }

        // The shipped scrapyard at level 1 (two mission slots, six scouts; a premium slot for 10 HC) whose save holds the given shipped mission finished on its
        // first slot, and its screen as the prefab holds it: the selected mission's card with its reward icons
        // and start button, the available and ongoing mission lists (indicators from a prefab) and their sorter; 500 coins, 50 HC.
        // The screen opens with the first mission of the given list selected.
        static BuildingScreenScrapyard ScrapyardScreen(int mission, string selected)
        {
            // The index picks a shipped mission: 0 in the collect and premium-slot tests, and 2
            // (with a random reward) in the reveal test. The save is written before the data
            // boots.
            PlayerPrefs.SetString("Scrapyard/OngoingMission/0/MissionIndex", mission.ToString());
            PlayerPrefs.SetString("Scrapyard/OngoingMission/0/ScrapyardLevel", "1");
            // A Unix time in seconds, 10 s before now. With it, the saved mission on slot 0 reads
            // as finished.
            PlayerPrefs.SetString("Scrapyard/OngoingMission/0/Timer", (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 10).ToString());
            DataTests.Boot(500, 50, DataTests.Scrapyard());
            DataTests.SoundManager();
            Create<GameplayEventLogger>();
            Create<ActionScheduler>();
            var root = BaseUi();
            UpgradeUi(root);
            BuildingScreenTests.StatusBar(root);
            BuildingScreenTests.CurrencyAnim(root);
            var buttons = Screen<MilitaryBaseActionButtonsScreen>(root);
            var screen = Screen<BuildingScreenScrapyard>(root, "building_name:Text", "building_info_button:Button", "close_screen_button:Button", "building_level_label:Text",
                "building_image_gui:BuildingImageGui", "building_level_up_button:Button", "capacity_value_label:Text", "start_selected_mission_button:Button",
                "start_selected_mission_button_label:Text", "mission_reward_indicators_parent:RectTransform", "available_missions:RectTransform", "ongoing_missions:RectTransform");
            Set(screen, "_BuildingNameTextComponentID", "building_name");
            Parts(screen.gameObject, CardParts);
            var sorter = Child(screen.gameObject, "mission_list_sorter", typeof(RectTransform));
            Child(sorter, "sorted_indicators_parent", typeof(RectTransform));
            screen.gameObject.AddComponent<ScreenRequiredComponentsWithID>();
            screen.gameObject.AddComponent<UpdateBlock>();
            var icons = screen.gameObject.AddComponent<ScrapyardMissionRewardIconsConfig>();
            // There is one sprite per ScoutMissionRewardType value, so every reward type has an
            // icon. Each is a blank 4×4 texture.
            var sprites = new Sprite[Enum.GetValues(typeof(ScrapyardBuildingDataHandler.ScoutMissionRewardType)).Length];
            for (int i = 0; i < sprites.Length; i++) sprites[i] = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            Set(icons, "_RewardIcons", new SpriteArrayWrapper { _Data = sprites });
            var rewards = screen.gameObject.AddComponent<ScrapyardScoutMissionRewardIndicators>();
            Set(rewards, "_RewardIndicatorPrefab", Prefab("reward", "reward_image:Image", "reward_value_label:Text").AddComponent<ScrapyardScoutMissionRewardIndicator>());
            Set(rewards, "_RandomRewardIndicatorPrefab", Prefab("random_reward", "reward_image:Image", "reward_value_label:Text", "reveal_reward_animator:Animator").AddComponent<ScrapyardScoutMissionRandomRewardIndicator>());
            // ScoutMissionRandomRewardIsRevealed needs the card to reveal the random reward.
            Set(rewards, "_CanRevealRewards", true);
            screen.gameObject.AddComponent<BuildingScreenScrapyardSelectedMissionIndicator>();
            var indicator = Prefab("mission", CardParts.Append("select_mission_button:Button").ToArray());
            indicator.AddComponent<DynamicScreenComponent>();
            indicator.AddComponent<BuildingScreenScrapyardMissionIndicator>();
            foreach (var type in new[] { BuildingScreenScrapyardMissionIndicator.MissionType.Available, BuildingScreenScrapyardMissionIndicator.MissionType.Ongoing })
            {
                var list = screen.gameObject.AddComponent<BuildingScreenScrapyardMissionList>();
                Set(list, "_MissionType", type);
                Set(list, "_AvailableMissionIndicatorPrefab", indicator.GetComponent<BuildingScreenScrapyardMissionIndicator>());
                // Tap finds the lists under these same names.
                Set(list, "_SlotIndicatorParentComponentID", type == BuildingScreenScrapyardMissionIndicator.MissionType.Available ? "available_missions" : "ongoing_missions");
                // Each list is reached through a ComponentWithID child of the sorter, named after
                // its type (mission_list_Available, mission_list_Ongoing). Both carry the same ID
                // "mission_list".
                var reference = Child(sorter, "mission_list_" + type).AddComponent<ComponentWithID>();
                Set(reference, "_Component", list);
                Set(reference, "_ID", "mission_list");
            }
            sorter.AddComponent<BuildingScreenScrapyardMissionListSorter>();
            var building = Building<MilitaryBaseBuildingScrapyard>();
            root.SetActive(true);
            building.gameObject.SetActive(true);
            EngineLoop.RunFrames(2);
            buttons.OpenScreen();
            EngineLoop.RunFrames(30);
            screen.OpenScreen();
            EngineLoop.RunFrames(30);
            // The screen opens with the first indicator of that list selected. In the ongoing
            // list, that is the saved finished mission.
            Tap(screen, selected, "select_mission_button");
            return screen;
        }

        static void Tap(BuildingScreenScrapyard screen, string list, string button)
        {
            // Takes the first indicator of the list. GetChild throws when the list is empty, and a
            // missing button makes Find return null. One frame then lets the card follow the
            // selection.
            Find(screen.gameObject, list).GetChild(0).Find(button).GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(1);
        }

        // The selected mission's start button on the scrapyard's card, and its label.
        static Button StartButton(BuildingScreenScrapyard screen) { return Find(screen.gameObject, "start_selected_mission_button").GetComponent<Button>(); }
        static string StartLabel(BuildingScreenScrapyard screen) { return Find(screen.gameObject, "start_selected_mission_button_label").GetComponent<Text>().text; }

        // A38: the selected mission starts on the free slot and another takes its place in the list; with both slots taken, starting offers a
        // premium slot; bought for hard currency, the next mission starts on it and the last scouts leave, so the next one is refused for want of scouts.
        [Fact]
        public void ScrapyardBuysPremiumSlotAndStartsMission()
        {
            var screen = ScrapyardScreen(0, "available_missions");
            ScrapyardBuildingDataHandler scrapyard = GameData.Get().ScrapyardDataHandler;
            Assert.Equal(Localisation.Get().GetString("SCRAPYARD_START_MISSION"), StartLabel(screen));
            var started = scrapyard.GetAvailableScoutMissionData(0);
            StartButton(screen).onClick.Invoke();
            EngineLoop.RunFrames(1);
            // Slot 0 holds the finished mission from the save, so the first start goes on slot 1.
            // The mission is read before the click because another takes its place in the list.
            Assert.Same(started, scrapyard.GetOngoingScoutMissionData(1));

            Tap(screen, "available_missions", "select_mission_button");
            Assert.Equal(Localisation.Get().GetString("SCRAPYARD_START_MISSION"), StartLabel(screen));
            StartButton(screen).onClick.Invoke();
            // Both slots are taken, so this start buys the premium slot: 50 HC − 10 = 40, and the
            // slots go from 2 to 3.
            Assert.Equal(40, GameData.Get().PlayerDataHandler.HardCurrency);
            Assert.Equal(3, scrapyard.GetOngoingScoutMissionSlotCount());

            Tap(screen, "available_missions", "select_mission_button");
            StartButton(screen).onClick.Invoke();
            EngineLoop.RunFrames(1);
            // The bought premium slot has index 2.
            Assert.True(scrapyard.IsOngoingScoutMissionOnSlot(2));
            // This start takes the last of the six scouts.
            Assert.Equal(0, scrapyard.AvailableScoutsCount);
            // The label reads "in progress" because the mission just started is still the selected
            // one.
            Assert.Equal(Localisation.Get().GetString("SCRAPYARD_MISSION_IN_PROGRESS"), StartLabel(screen));

            // The next available mission needs scouts and none are left, so it is refused.
            Tap(screen, "available_missions", "select_mission_button");
            Assert.Equal(Localisation.Get().GetString("SCRAPYARD_START_MISSION_NOT_ENOUGH_SCOUTS"), StartLabel(screen));
            Assert.False(StartButton(screen).interactable);
        }

        // A38: a finished mission selected offers its rewards; collected, the coins and scrap are paid and fly to the status bar.
        [Fact]
        public void ScrapyardCollectsFinishedMissionRewards()
        {
            var screen = ScrapyardScreen(0, "ongoing_missions");
            GameData data = GameData.Get();
            Assert.Equal(Localisation.Get().GetString("SCRAPYARD_COLLECT_MISSION_REWARDS"), StartLabel(screen));

            StartButton(screen).onClick.Invoke();
            // Coins go from 500 to 560 with the finished mission's rewards.
            Assert.Equal((560, 530), (data.PlayerDataHandler.Coins, data.PlayerDataHandler.Resources));
            Assert.True(GainedCurrencyAnimScreen.Get().IsOpenedOrOpening);
            // Collecting frees slot 0.
            Assert.False(data.ScrapyardDataHandler.IsOngoingScoutMissionOnSlot(0));
        }

        // B36: a finished mission's random reward is revealed on its card; until the reveal ends its rewards cannot be collected.
        [Fact]
        public void ScoutMissionRandomRewardIsRevealed()
        {
            var screen = ScrapyardScreen(2, "ongoing_missions");
            var random = Find(screen.gameObject, "mission_reward_indicators_parent").GetComponentInChildren<ScrapyardScoutMissionRandomRewardIndicator>();
            // The reveal is already running when the screen opens on the finished mission.
            Assert.True(random.IsRevealing);
            Assert.False(StartButton(screen).interactable);

            // Called as the end of the reveal animation would call it.
            random.Anim_RevealFinished();
            // The reward is random, so any of the three types is accepted.
            Assert.Contains(GameData.Get().ScrapyardDataHandler.GetOngoingMissionRevealedRewardTypes(0)[0], new[] { ScrapyardBuildingDataHandler.ScoutMissionRewardType.Coins,
                ScrapyardBuildingDataHandler.ScoutMissionRewardType.Scrap, ScrapyardBuildingDataHandler.ScoutMissionRewardType.Diamonds });
            Assert.True(StartButton(screen).interactable);
            Assert.Equal(Localisation.Get().GetString("SCRAPYARD_COLLECT_MISSION_REWARDS"), StartLabel(screen));
        }
            // A36: the cover factory's screen offers a premium slot beside its two, priced in hard currency; bought,
        // the factory has a third slot.
        [Fact]
        public void CoverFactoryBuysPremiumSlot()
        {
            var root = BuildingScreenTests.CoverUi();
            Create<GameplayEventLogger>();
            GameData data = GameData.Get();
            var screen = BuildingScreenTests.CoverFactoryScreen(root);
            // The promoted-slots object is private to the manager, so its premium slot prefab is
            // set through reflection before the screen opens. GetField returns null when no such
            // field exists.
            var slots = typeof(BuildingScreenCoverBuildCoversIndicatorManager).GetField("_CreatedCoversPromotedSlots", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(screen.GetComponent<BuildingScreenCoverBuildCoversIndicatorManager>());
            Set(slots, "_PromotedPremiumSlotIndicatorPrefab", Prefab("premium_slot", "purchase_slot_button:Button", "purchase_slot_cost_hc_label:Text", "purchase_slot_parent:RectTransform").AddComponent<PromotedPremiumSlotIndicator>());
            BuildingScreenTests.Open(root, screen);
            Transform slot = Find(screen.gameObject, "unit_creation_slot_parent").GetComponentInChildren<PromotedPremiumSlotIndicator>().transform;
            // The premium slot is priced at 10 HC.
            Assert.Equal("10", slot.Find("purchase_slot_cost_hc_label").GetComponent<Text>().text);

            slot.Find("purchase_slot_button").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(40, data.PlayerDataHandler.HardCurrency);
            Assert.Equal(3, data.CoverBuildingDataHandler.CoverCreationSlotsDataHandler.GetCurrentSlotCount());
        }

        // A35: a cover's icon dragged (upwards) from its row onto the factory's second slot starts a cover there, for its coins.
        [Fact]
        public void DraggingCoverOntoSlotStartsItThere()
        {
            var root = BuildingScreenTests.CoverUi();
            var screen = BuildingScreenTests.CoverFactoryScreen(root);
            BuildingScreenTests.Open(root, screen);
            GameData data = GameData.Get();
            // Slot 1 is moved to (200, 0), where the drag ends, so the drop lands on it rather
            // than on slot 0.
            Find(screen.gameObject, "unit_creation_slot_parent").GetChild(1).position = new Vector3(200, 0, 0);
            GameObject icon = Find(screen.gameObject, "unit_info_indicator_parent").GetChild(0).Find("unit_creation_start_by_drag").gameObject;

            // No EventSystem is passed. The first delta, (0, 10), points up: this is the upward
            // drag the test names.
            var pointer = new UnityEngine.EventSystems.PointerEventData(null) { position = Vector2.zero, delta = new Vector2(0, 10) };
            UnityEngine.EventSystems.ExecuteEvents.Execute(icon, pointer, UnityEngine.EventSystems.ExecuteEvents.beginDragHandler);
            // The drag and end events carry the position over slot 1.
            pointer.position = new Vector2(200, 0);
            UnityEngine.EventSystems.ExecuteEvents.Execute(icon, pointer, UnityEngine.EventSystems.ExecuteEvents.dragHandler);
            UnityEngine.EventSystems.ExecuteEvents.Execute(icon, pointer, UnityEngine.EventSystems.ExecuteEvents.endDragHandler);

            Assert.True(data.CoverBuildingDataHandler.IsCreatingCover(1));
            Assert.False(data.CoverBuildingDataHandler.IsCreatingCover(0));
            Assert.Equal(400, data.PlayerDataHandler.Coins);
        }
    }
}
