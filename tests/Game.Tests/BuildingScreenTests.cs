using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.BaseScreenTests;

namespace Game.Tests
{
    public class BuildingScreenTests : EngineTest
    {
        // B3, A31: the building shows its level's visual and the "affordable" badge; building it shows the upgrading visual, and when the timer ends the next level's.
        // The save's 90 XP (HQ at level 2, six turrets) and the vault's 10 reach commander level 2: the storage adds the vault's level 1 to the HQ's.
        [Fact]
        public void BuildingVisualFollowsItsUpgrade()
        {
            // The save puts the HQ at level 2, and the commander level check depends on that.
            PlayerPrefs.SetString("Headquarters/BuildingLevel", "2");
            TurretsInSave();
            var vaultData = UnbuiltVault(150);
            // A zero build time lets the level-1 upgrade finish within the three frames run after
            // the upgrade starts.
            vaultData._BuildingLevelData[0]._BuildTime = 0;
            Create<GameController>();
            Create<RateApplicationController>();
            Create<MilitaryBaseController>();
            Create<PlayerDataController>();
            var root = UiRoot();
            UpgradeUi(root);
            Screen<FadeScreen>(root);
            var vault = Building<MilitaryBaseBuildingVault>();
            root.SetActive(true);
            vault.gameObject.SetActive(true);
            // Two frames let the freshly activated objects start before the first checks.
            EngineLoop.RunFrames(2);
            Assert.True(vault.UpgradeLevels[0].Visual.activeSelf);
            Assert.True(Find(vault.gameObject, "BuildingNotifyComponent").gameObject.activeSelf);

            // The upgrading visual replaces the level's visual at once, before any frame runs.
            vaultData.UpgradeBuilingLevel();
            Assert.True(vault.UpgradeLevels[0].UpgradeVisual.activeSelf);
            Assert.False(vault.UpgradeLevels[0].Visual.activeSelf);

            // Three frames are enough because the build time is zero. The vault is then at level 1
            // and shows the next entry's visual.
            EngineLoop.RunFrames(3);
            Assert.Equal(1, vaultData.BuildingLevel);
            Assert.Equal((2, 3000), (GameData.Get().PlayerDataHandler.Level, GameData.Get().PlayerDataHandler.MaxSoftCurrency._Coins));
            Assert.True(vault.UpgradeLevels[1].Visual.activeSelf);
            // At level 1 the vault is no longer affordable to build, so the badge hides.
            Assert.False(Find(vault.gameObject, "BuildingNotifyComponent").gameObject.activeSelf);
        }
    
        // C1, B4: Enter on a built barracks opens its building screen; the building is found again from its data through that screen.
        [Fact]
        public void EnterOnBuildingOpensItsScreen()
        {
            var screen = Barracks(null);
            var barracks = Building<MilitaryBaseBuildingRifleman>();
            barracks.gameObject.SetActive(true);
            EngineLoop.RunFrames(2);
            GameObject root = screen.transform.parent.gameObject;

            // A click with no event data selects the barracks, and the action bar then shows its
            // enter button.
            barracks.OnClick(null);
            EngineLoop.RunFrames(1);
            Assert.True(Find(root, "MilitaryBaseBuildingActions/button_enter").gameObject.activeSelf);
            Find(root, "MilitaryBaseBuildingActions/button_enter").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(30);

            Assert.True(screen.IsOpenedOrOpening);
            // FindBuilding returns the same scene object that was clicked, not a copy.
            Assert.Same(barracks, MilitaryBaseBuildingHelpers.FindBuilding(GameData.Get().RiflemanBuildingDataHandler));
        }

        // The building info screen with its soldier, cover and property panels (sharing the info children), and the property row prefab.
        static MilitaryBaseBuildingInfoScreen InfoScreen(GameObject root)
        {
            var screen = Screen<MilitaryBaseBuildingInfoScreen>(root, "close_button:Button", "building_name_text:Text", "building_image_gui:BuildingImageGui", "info_parent:RectTransform",
                "level_text:Text", "description_text:Text", "status_parent:RectTransform", "soldier_image:Image", "soldier_status_text:Text", "soldier_standard_status_indicator:RectTransform",
                "soldier_elite_status_indicator:RectTransform", "soldier_talent_image:Image", "soldier_talent_name_text:Text", "soldier_talent_description_text:Text", "cover_image:Image",
                "cover_type_image:Image", "cover_status_text:Text", "cover_standard_status_indicator:RectTransform", "cover_elite_status_indicator:RectTransform", "cover_skin_description_text:Text");
            var prefab = new GameObject("property", typeof(RectTransform));
            // An inactive prefab keeps its components from running as part of the scene. Only its
            // instances are live.
            prefab.SetActive(false);
            foreach (string child in new[] { "property_name_text", "property_value_text" }) Child(prefab, child, typeof(Text));
            Child(prefab, "property_icon_image", typeof(Image));
            screen.gameObject.AddComponent<MilitaryBaseBuildingInfoSoldier>();
            screen.gameObject.AddComponent<MilitaryBaseBuildingInfoCover>();
            // The non-unit panel builds its property rows from this prefab.
            Set(screen.gameObject.AddComponent<MilitaryBaseBuildingInfoNonUnit>(), "_PropertyPrefab", prefab.AddComponent<MilitaryBaseBuildingPropertyGUI>());
            return screen;
        }

        // B5, C2: Info on the vault opens the info screen with its name, level, description and a row per property (storage and protection), the coin storage first;
        // the action bar hides while that restrictive screen is open and comes back for the still selected building when it closes.
        [Fact]
        public void InfoOnBuildingShowsItsProperties()
        {
            var vaultData = UnbuiltVault(150);
            var root = BaseUi();
            UpgradeUi(root);
            var buttons = Screen<MilitaryBaseActionButtonsScreen>(root);
            var screen = InfoScreen(root);
            var vault = Building<MilitaryBaseBuildingVault>();
            root.SetActive(true);
            vault.gameObject.SetActive(true);
            EngineLoop.RunFrames(2);
            buttons.OpenScreen();
            EngineLoop.RunFrames(30);

            vault.OnClick(null);
            EngineLoop.RunFrames(1);
            Find(root, "MilitaryBaseBuildingActions/button_info").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(30);

            Assert.True(screen.IsOpenedOrOpening);
            Assert.Equal(vaultData.BuildingName, Find(screen.gameObject, "building_name_text").GetComponent<Text>().text);
            Assert.Equal("1", Find(screen.gameObject, "level_text").GetComponent<Text>().text);
            Assert.Equal("Stores more coins and scrap and keeps part of them safe from raids.", Find(screen.gameObject, "description_text").GetComponent<Text>().text);
            var rows = Find(screen.gameObject, "status_parent").GetComponentsInChildren<MilitaryBaseBuildingPropertyGUI>();
            // There are four property rows. rows[0] is the coin storage, which is 1000 at the
            // vault's level 1.
            Assert.Equal(4, rows.Length);
            Assert.Equal("1000", Find(rows[0].gameObject, "property_value_text").GetComponent<Text>().text);
            // The info screen is restrictive, so the action bar is closed while it is open.
            Assert.False(MilitaryBaseBuildingActions.Get().IsOpenedOrOpening);

            Find(screen.gameObject, "close_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(30);
            // Closing the info screen brings the action bar back because the vault is still
            // selected.
            Assert.True(MilitaryBaseBuildingActions.Get().IsOpenedOrOpening);
        }
    
        // A prefab row of the skill tree: the level label and two skill buttons (kept out of the scene under an inactive holder).
        static SkillLevelDataIndicatorUI SkillLevelPrefab()
        {
            var holder = new GameObject("prefabs");
            // The holder is inactive so that the row under it never runs in the scene.
            holder.SetActive(false);
            var row = Child(holder, "skill_level", typeof(RectTransform));
            Child(row, "level_indicator_label", typeof(Text));
            Child(row, "level_indicator_animator", typeof(Animator));
            foreach (string id in new[] { "skill_a_button", "skill_b_button" })
            {
                var button = Child(row, id, typeof(RectTransform), typeof(Button), typeof(Animator));
                Set(button.AddComponent<BuildingScreenSkillButton>(), "_SkillIcon", Child(button, "icon", typeof(Image)).GetComponent<Image>());
            }
            return row.AddComponent<SkillLevelDataIndicatorUI>();
        }

        // The barracks (at the given level) with its skill tree part, as its prefab holds it: the selection panel, the stat change labels and the row and timer prefabs.
        static BuildingScreenRiffleman SkillTreeBarracks(int level)
        {
            // The prepare step adds the skill tree's parts to the screen before the barracks is
            // built.
            return Barracks(typeof(SoldierBuildingScreenSkillTreeUI), level: level, prepare: s =>
            {
                foreach (string child in new[] { "skill_tree_parent:RectTransform", "selected_skill_name_label:Text", "selected_skill_description_label:Text", "change_skill_button_label:Text",
                    "change_skill_button:Button", "change_skill_cost_label:Text", "button_animator:Animator", "health_value_change_label:Text", "damage_value_change_label:Text",
                    "armor_value_change_label:Text", "movement_speed_value_change_label:Text", "range_value_change_label:Text", "command_points_value_change_label:Text" })
                {
                    string[] parts = child.Split(':');
                    // Every part here except the plain RectTransform ones is looked up as a UI
                    // type. A name that is not found there falls back to Animator, and
                    // "button_animator:Animator" relies on that fallback.
                    Child(s.gameObject, parts[0], parts[1] == "RectTransform" ? new[] { typeof(RectTransform) } : new[] { typeof(RectTransform), Type.GetType("UnityEngine.UI." + parts[1] + ", UnityEngine") ?? typeof(Animator) });
                }
                var skillTree = s.GetComponent<SoldierBuildingScreenSkillTreeUI>();
                // An empty BuildingScreenData is enough for the stat change labels to be filled.
                Set(s.GetComponent<SoldierPropertyChangeIndicatorUI>(), "_BuildingScreenData", ScriptableObject.CreateInstance<BuildingScreenData>());
                Set(skillTree, "_SkillLevelDataIndicatorUIPrefab", SkillLevelPrefab());
                var timer = new GameObject("timer", typeof(RectTransform));
                timer.SetActive(false);
                Child(timer, "remaining_time_label", typeof(Text));
                Child(timer, "animator", typeof(Animator));
                Set(s.GetComponent<TimerIndicatorUIManager>(), "_TimerIndicatorPrefab", timer.AddComponent<TimerIndicatorUI>());
            });
        }

        // B7, D38: the barracks' skill tree at level 2: a row for the shipped skill pair; a skill selected shows its name, price and the soldier's
        // stat change; bought, it is active and the coins are spent; its pair then offers a retrain that takes its time.
        [Fact]
        public void SkillTreeBuysAndRetrainsSkill()
        {
            var screen = SkillTreeBarracks(2);
            var rifleman = GameData.Get().RiflemanDataHandler;
            GameData.Get().PlayerDataHandler.AddCoins(250);
            screen.OpenScreen();
            EngineLoop.RunFrames(30);
            Transform row = Find(screen.gameObject, "skill_tree_parent").GetChild(0);
            // The shipped skill pair opens at barracks level 2, and that is the first row.
            Assert.Equal("2", row.Find("level_indicator_label").GetComponent<Text>().text);

            row.Find("skill_a_button").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("Toughness", Find(screen.gameObject, "selected_skill_name_label").GetComponent<Text>().text);
            Assert.Equal("100", Find(screen.gameObject, "change_skill_cost_label").GetComponent<Text>().text);
            Assert.Equal("+10", Find(screen.gameObject, "health_value_change_label").GetComponent<Text>().text);
            Find(screen.gameObject, "change_skill_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.True(rifleman.SkillTree.LevelSkillList[0]._SkillA.IsActivated);
            // 250 added minus the skill's 100 leaves 150. This holds only if the player started
            // with no coins.
            Assert.Equal(150, GameData.Get().PlayerDataHandler.CurrentSoftCurrency._Coins);

            row.Find("skill_b_button").GetComponent<Button>().onClick.Invoke();
            // Once skill A is active, its pair B offers a retrain, not a purchase.
            Assert.Equal(Localisation.Get().GetString("RETRAIN_SKILL"), Find(screen.gameObject, "change_skill_button_label").GetComponent<Text>().text);
            Find(screen.gameObject, "change_skill_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(1);
            // A retrain is not instant, so B is activating, not activated, one frame later.
            Assert.True(rifleman.SkillTree.LevelSkillList[0]._SkillB.IsActivatingInProgress());
            Assert.Equal(Localisation.Get().GetString("SKILL_IS_ACTIVATING"), Find(screen.gameObject, "change_skill_button_label").GetComponent<Text>().text);
        }
    
        // An info popup on the UI root showing the given popup data kind, with its header, description and highlight.
        static InfoPopup Popup<T>(GameObject root) where T : InfoPopupGuiDataBase
        {
            var go = Child(root, "info_popup", typeof(RectTransform), typeof(CanvasGroup));
            // The popup stays inactive while it is assembled.
            go.SetActive(false);
            Child(go, "animator", typeof(Animator));
            Child(go, "close_button", typeof(RectTransform), typeof(Button));
            Child(go, "indicator_target", typeof(RectTransform));
            var data = Child(go, "data_component", typeof(RectTransform));
            foreach (string id in new[] { "header_label", "description_label" }) Child(data, id, typeof(RectTransform), typeof(Text));
            Child(data, "highlight_image", typeof(RectTransform), typeof(Image));
            // The data component's type decides which kind of popup data this popup shows.
            data.AddComponent<T>();
            var popup = go.AddComponent<InfoPopup>();
            // The popup is activated only after all its children and the data component exist.
            // Components added to an inactive object do not wake until it is activated, so
            // InfoPopup wakes with its parts in place.
            go.SetActive(true);
            return popup;
        }

        // B8: the barracks' stats panel shows the soldier's health; tapping it opens the health tooltip over the button.
        [Fact]
        public void SoldierStatTapOpensItsTooltip()
        {
            var config = new GameObject("soldier_info_popups").AddComponent<SoldierInfoPopupConfiguration>();
            // Only the health header is set, because only the health tooltip is checked.
            config._Health._Header = new LocalisedString("HEALTH");
            var screen = Barracks(typeof(SoldierCurrentPropertiesUI), s =>
            {
                foreach (string stat in new[] { "health", "damage", "armor", "movement_speed", "range", "command_points" })
                {
                    Child(s.gameObject, stat + "_value_label", typeof(RectTransform), typeof(Text));
                    Child(s.gameObject, stat + "_button", typeof(RectTransform), typeof(Button));
                }
                // The stats panel reads the rifleman's data.
                Set(s.GetComponent<SoldierCurrentPropertiesUI>(), "_SoldierData", GameData.Get().RiflemanDataHandler);
            });
            var popup = Popup<InfoPopupGuiDataSoldierProperty>(screen.transform.parent.gameObject);
            screen.OpenScreen();
            EngineLoop.RunFrames(30);
            // The rifleman's health at boot is 100.
            Assert.Equal("100", Find(screen.gameObject, "health_value_label").GetComponent<Text>().text);

            Find(screen.gameObject, "health_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.True(popup.IsOpenedOrOpening);
            Assert.Equal(Localisation.Get().GetString("HEALTH"), Find(popup.gameObject, "data_component/header_label").GetComponent<Text>().text);
        }
    
        // The indicator a unit is dragged by (its animator and spring), on a building screen.
        static void DragIndicator(GameObject screen)
        {
            var drag = Child(screen, "unit_info_drag_indicator", typeof(RectTransform));
            Child(drag, "drag_indicator_animator", typeof(Animator));
            Child(drag, "drag_spring_transform_transition", typeof(RectTransform), typeof(SpringTransformTransition));
            drag.AddComponent<UnitCreationStartByDragIndicator>();
        }

        // The hospital's screen with its unit list (an indicator per soldier type, made from its prefab) and the drag indicator, on the base UI.
        static BuildingScreenHospital HospitalScreen(GameObject root)
        {
            var screen = Screen<BuildingScreenHospital>(root, BuildingScreenIds.Append("unit_info_indicator_parent:RectTransform").ToArray());
            DragIndicator(screen.gameObject);
            var holder = new GameObject("prefabs");
            // The inactive holder keeps the unit-info prefab out of the running scene.
            holder.SetActive(false);
            var prefab = Child(holder, "unit_info", typeof(RectTransform));
            foreach (string id in new[] { "soldier_name_label", "injured_not_healed_soldiers_count_label", "healing_time_label", "healing_bonus_label" }) Child(prefab, id, typeof(RectTransform), typeof(Text));
            Child(prefab, "soldier_animator", typeof(Animator));
            Child(prefab, "soldier_icon", typeof(RectTransform), typeof(Image));
            Child(prefab, "soldier_button", typeof(RectTransform), typeof(Button));
            Child(prefab, "unit_creation_start_by_drag", typeof(RectTransform), typeof(UnitCreationStartByDrag));
            Set(screen.gameObject.AddComponent<BuildingScreenHospitalUnitInfo>(), "_UnitInfoIndicatorPrefab", prefab.AddComponent<BuildingScreenHospitalUnitInfoIndicator>());
            return screen;
        }

        // The base UI on the hospital's data (500 coins, 50 HC, the save's speed-up mode) with the given riflemen injured, its buttons and the hospital's screen.
        static BuildingScreenHospital HospitalUi(int injured, out GameObject root, HospitalBuildingDataHandler.HealingSpeedUpMode mode = HospitalBuildingDataHandler.HealingSpeedUpMode.InstantHeal)
        {
            GameData data = DataTests.Boot(500, 50, DataTests.Hospital(mode));
            DataTests.SoundManager();
            // The riflemen are injured in the data before any screen is built.
            data.RiflemanDataHandler.Debug_InjureSoldiers(injured);
            root = BaseUi();
            UpgradeUi(root);
            Screen<MilitaryBaseActionButtonsScreen>(root);
            return HospitalScreen(root);
        }

        // A32: in the hospital's screen a tap on the injured riflemen lays one in a bed for its coins, and the count of those waiting drops.
        [Fact]
        public void HospitalTapHealsOneInjuredSoldier()
        {
            var screen = HospitalUi(2, out GameObject root);
            GameData data = GameData.Get();
            Open(root, screen);
            Transform rifleman = Find(screen.gameObject, "unit_info_indicator_parent").GetChild(0);
            Assert.Equal("2", rifleman.Find("injured_not_healed_soldiers_count_label").GetComponent<Text>().text);

            rifleman.Find("soldier_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.True(data.HospitalDataHandler.IsBedOccupied(0));
            // 500 coins at boot minus one bed's 100 leaves 400.
            Assert.Equal(400, data.PlayerDataHandler.Coins);
            // One of the two injured riflemen is in a bed, so one is left waiting.
            Assert.Equal("1", rifleman.Find("injured_not_healed_soldiers_count_label").GetComponent<Text>().text);
        }
    
        // The hospital's screen with its heal-all panel, opened, in the save's speed-up mode.
        static BuildingScreenHospital HealAllUi(HospitalBuildingDataHandler.HealingSpeedUpMode mode)
        {
            var screen = HospitalUi(2, out GameObject root, mode);
            // These parts cover the heal-all panel in both speed-up modes, plus its boost.
            foreach (string id in new[] { "instant_heal_all_hc_label", "speed_up_healing_hc_label", "boost_button_text", "remaining_boost_text_1", "remaining_boost_text_2", "boost_description_text" }) Child(screen.gameObject, id, typeof(RectTransform), typeof(Text));
            foreach (string id in new[] { "instant_heal_all_hc_button", "instant_heal_all_by_watching_ads_button", "speed_up_healing_hc_button", "speed_up_healing_by_watching_ads_button", "boost_button" }) Child(screen.gameObject, id, typeof(RectTransform), typeof(Button));
            foreach (string id in new[] { "enable_on_instant_heal_mode", "enable_on_speed_up_healing_mode", "enable_on_boost_active", "enable_on_boost_inactive" }) Child(screen.gameObject, id, typeof(RectTransform));
            Child(screen.gameObject, "boost_remaining_time_indicator_image", typeof(RectTransform), typeof(Image));
            screen.gameObject.AddComponent<BuildingScreenHospitalHealAllGui>();
            Open(root, screen);
            return screen;
        }

        // A33: the hospital's heal-all panel prices finishing all beds in hard currency; bought after the purchase box, no soldier is left injured.
        [Fact]
        public void HospitalHealsAllInjuredForHardCurrency()
        {
            var screen = HealAllUi(HospitalBuildingDataHandler.HealingSpeedUpMode.InstantHeal);
            GameData data = GameData.Get();
            // Both injured riflemen are put in beds, so a heal-all has beds in progress to finish
            // and a price above zero.
            data.HospitalDataHandler.StartHealingSoldier(data.RiflemanDataHandler);
            data.HospitalDataHandler.StartHealingSoldier(data.RiflemanDataHandler);
            EngineLoop.RunFrames(1);
            int cost = data.HospitalDataHandler.CalculateInstantHealAllCostHC();
            Assert.True(cost > 0);
            Assert.Equal(cost.ToString(), Find(screen.gameObject, "instant_heal_all_hc_label").GetComponent<Text>().text);

            Find(screen.gameObject, "instant_heal_all_hc_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(30);
            // The HC purchase goes through the purchase box and takes effect only once it is
            // confirmed.
            DataTests.ConfirmPurchase();
            Assert.Equal(0, data.RiflemanDataHandler.InjuredSoldiers);
            // The boot gave 50 HC, and the heal-all took exactly its shown price.
            Assert.Equal(50 - cost, data.PlayerDataHandler.HardCurrency);
        }

        // On the shipped data the speed-up mode is the save's: with reduce-time the heal-all panel and the cover institute offer the speed-up, not the instant heal.
        [Fact]
        public void SavedReduceTimeModeOffersSpeedUpNotInstantHeal()
        {
            var screen = HealAllUi(HospitalBuildingDataHandler.HealingSpeedUpMode.ReduceHealTime);
            // In reduce-time mode only the speed-up part of the panel is enabled.
            Assert.True(Find(screen.gameObject, "enable_on_speed_up_healing_mode").gameObject.activeSelf);
            Assert.False(Find(screen.gameObject, "enable_on_instant_heal_mode").gameObject.activeSelf);
            Assert.True(GameData.Get().CoverBuildingDataHandler.CanReduceCoverCreationTimeMode());
            Assert.False(GameData.Get().CoverBuildingDataHandler.CanInstantCreateCoverMode());
        }
    
        // A39: the base's arsenal badge shows while a commander ability can be upgraded, and hides while one upgrades; a tap on it opens the arsenal's screen.
        [Fact]
        public void ArsenalBadgeShowsUpgradeAndOpensArsenal()
        {
            GameData data = DataTests.Boot(500, 50);
            var root = BaseUi();
            UpgradeUi(root);
            Screen<MilitaryBaseActionButtonsScreen>(root);
            var screen = Screen<BuildingScreenArsenal>(root, BuildingScreenIds);
            var badge = new GameObject("arsenal_badge");
            Child(badge, "available_upgrades_indicator");
            var indicator = badge.AddComponent<ArsenalAvailableUpgradesIndicator>();
            Open(root);
            // This is the precondition for the badge: at boot at least one commander ability can
            // start an upgrade.
            Assert.True(data.ArsenalBuildingDataHandler.CanStartAbilityUpgrade());
            Assert.True(Find(badge, "available_upgrades_indicator").gameObject.activeSelf);

            // While ability 0 upgrades, the badge hides.
            data.ArsenalBuildingDataHandler.GetCommanderAbilityHandler(0).Upgrade();
            Assert.False(Find(badge, "available_upgrades_indicator").gameObject.activeSelf);

            indicator.OnClickedOnIndicator();
            EngineLoop.RunFrames(30);
            Assert.True(screen.IsOpenedOrOpening);
        }
    
        // A prefab of the tech tree (kept under an inactive holder) with a label, the given parts and the unlocked/current/locked graphics.
        static T TechTreePrefab<T>(string label, params string[] parts) where T : Component
        {
            var holder = new GameObject("prefabs");
            holder.SetActive(false);
            var prefab = Child(holder, typeof(T).Name, typeof(RectTransform));
            Child(prefab, label, typeof(RectTransform), typeof(Text));
            foreach (string part in parts.Concat(new[] { "unlocked_graphic", "current_graphic", "locked_graphic" })) Child(prefab, part, typeof(RectTransform));
            return prefab.AddComponent<T>();
        }

        // The tech tree screen as its prefab holds it: a row per level from a prefab, holding its items from prefabs.
        internal static TechTreeScreen TechTree(GameObject root)
        {
            var screen = Screen<TechTreeScreen>(root, "level_indicator_parent:RectTransform", "indicators_scroll_rect:ScrollRect");
            var tree = screen.gameObject.AddComponent<TechTreeIndicatorManager>();
            Set(screen, "_TechTreeIndicatorManager", tree);
            Set(tree, "_LevelIndicatorPrefab", TechTreePrefab<TechTreeLevelIndicator>("level_label", "items_parent"));
            Set(tree, "_HardCurrencyItemPrefab", TechTreePrefab<TechTreeHardCurrencyItem>("description_text"));
            Set(tree, "_BuildingItemPrefab", TechTreePrefab<TechTreeBuildingItem>("description_text"));
            Set(tree, "_EmplacementItemPrefab", TechTreePrefab<TechTreeEmplacementItem>("description_text"));
            return screen;
        }

        // A4, D37: the tech tree button opens the tech tree: a row per commander level, the current one marked, the first holding
        // the buildings it unlocks and the next the hard currency its level-up gives.
        [Fact]
        public void TechTreeButtonOpensTreeByCommanderLevel()
        {
            var shipped = Resources.Load<GameData>("GameData/game_data");
            // The shipped workshop and vault are booted with no coins and no HC, so the tree's
            // rows list the shipped buildings.
            DataTests.Boot(0, 0, shipped.WorkshopBuildingDataHandler, shipped.VaultBuildingDataHandler);
            var root = BaseUi();
            var screen = TechTree(root);
            var menu = new GameObject("menu");
            Child(menu, "open_tech_tree_screen_button", typeof(RectTransform), typeof(Button));
            menu.AddComponent<OpenTechTreeScreenButton>();
            root.SetActive(true);
            EngineLoop.RunFrames(2);

            Find(menu, "open_tech_tree_screen_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(30);
            Assert.True(screen.IsOpenedOrOpening);
            Transform rows = Find(screen.gameObject, "level_indicator_parent");
            // There is one row per commander level in the data.
            Assert.Equal(5, rows.childCount);
            // Only the player's current level, the first row, is marked current. The rows after it
            // are locked.
            Assert.True(rows.GetChild(0).Find("current_graphic").gameObject.activeSelf);
            Assert.True(rows.GetChild(1).Find("locked_graphic").gameObject.activeSelf);
            var buildings = rows.GetChild(0).Find("items_parent").GetComponentsInChildren<TechTreeBuildingItem>().Select(i => i.transform.Find("description_text").GetComponent<Text>().text);
            Assert.Contains(shipped.WorkshopBuildingDataHandler.BuildingName, buildings);
            // The level-2 row holds the 5 HC that its level-up gives.
            Assert.Equal("5", rows.GetChild(1).Find("items_parent").GetComponentInChildren<TechTreeHardCurrencyItem>().transform.Find("description_text").GetComponent<Text>().text);
        }
    
        // B7: a skill the barracks' level has not reached (level 1, the shipped pair opening at 2) is refused: selecting it warns with the level
        // it needs and offers no purchase.
        [Fact]
        public void LockedSkillWarnsAndCannotBeBought()
        {
            var screen = SkillTreeBarracks(1);
            var rifleman = GameData.Get().RiflemanDataHandler;
            GameData.Get().PlayerDataHandler.AddCoins(100);
            screen.OpenScreen();
            EngineLoop.RunFrames(30);

            Find(screen.gameObject, "skill_tree_parent").GetChild(0).Find("skill_a_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(1);
            // The warning names the level the shipped pair needs, which is 2, against the
            // barracks' 1.
            Assert.Equal(Localisation.Get().GetString("LOCKED_SKILL_REQUIRED_BUILDING_LEVEL_WARNING", 2), Find(screen.transform.parent.gameObject, "SimpleMessagePopup/message_text").GetComponent<Text>().text);
            // A locked skill offers no purchase, so the change button stays disabled.
            Assert.False(Find(screen.gameObject, "change_skill_button").GetComponent<Button>().interactable);
            Assert.False(rifleman.SkillTree.LevelSkillList[0]._SkillA.IsActivated);
        }
    
        // D40: a general info button opens the general popup of its own id (here the elite status one, not the plain one), over the button, with its header.
        [Fact]
        public void InfoButtonOpensThePopupOfItsId()
        {
            Data(1);
            var root = UiRoot();
            root.SetActive(true);
            EngineLoop.RunFrames(1);
            var plain = Popup<InfoPopupGuiDataGeneral>(root);
            var elite = Popup<InfoPopupGuiDataGeneral>(root);
            // Only the elite popup has its id set. The plain one keeps its default and must not
            // open.
            Set(elite.GetComponentInChildren<InfoPopupGuiDataGeneral>(), "_InfoPopupID", "elite");
            var buttonObject = Child(root, "elite_info", typeof(RectTransform));
            Child(buttonObject, "info_popup_button", typeof(RectTransform), typeof(Button));
            Child(buttonObject, "info_popup_target_transform", typeof(RectTransform));
            var button = buttonObject.AddComponent<InfoPopupButtonGeneral>();
            var popupData = new InfoPopupGuiDataGeneral.GeneralData { _InfoPopupID = "elite", _PopupModifierFlags = "", _Header = new LocalisedString("ELITE_STATUS") };
            Set(button, "_InfoPopupData", popupData);
            EngineLoop.RunFrames(2);

            Find(buttonObject, "info_popup_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.True(elite.IsOpenedOrOpening);
            Assert.False(plain.IsOpenedOrOpening);
            Assert.Equal(Localisation.Get().GetString("ELITE_STATUS"), Find(elite.gameObject, "data_component/header_label").GetComponent<Text>().text);
        }
    
        // D29: the cover institute's screen shows how many covers it can build at once (its two slots).
        [Fact]
        public void CoverScreenShowsItsCapacity()
        {
            var root = CoverUi();
            var screen = Screen<BuildingScreenCover>(root, BuildingScreenIds.Append("capacity_text:Text").ToArray());
            Open(root, screen);
            // The factory builds two covers at once, one per slot.
            Assert.Equal("2", Find(screen.gameObject, "capacity_text").GetComponent<Text>().text);
        }

        /// <summary>
        /// These are the parts every building screen's prefab holds. Each specific screen appends
        /// its own parts to them.
        /// </summary>
        static readonly string[] BuildingScreenIds = { "building_info_button:Button", "close_screen_button:Button", "building_level_label:Text", "building_image_gui:BuildingImageGui", "building_level_up_button:Button" };

        // A child of the given type ("name:Type"), as a prefab holds it.
        static GameObject Part(GameObject parent, string id)
        {
            string[] parts = id.Split(':');
            // The name is looked up first among the UI types, then among the core engine types,
            // and last among the game's types by simple name. First throws when none of them
            // matches, so a misspelt type fails while the prefab is built, not at the assertion.
            Type type = Type.GetType("UnityEngine.UI." + parts[1] + ", UnityEngine") ?? Type.GetType("UnityEngine." + parts[1] + ", UnityEngine") ?? typeof(UIRoot).Assembly.GetTypes().First(t => t.Name == parts[1]);
            // A RectTransform part is given that type alone. Any other part type gets a
            // RectTransform first and then its own type.
            return type == typeof(RectTransform) ? Child(parent, parts[0], type) : Child(parent, parts[0], typeof(RectTransform), type);
        }

        // A prefab with the given parts, kept out of the scene under an inactive holder.
        internal static GameObject Prefab(string name, params string[] parts)
        {
            var holder = new GameObject("prefabs");
            // The inactive holder keeps every prefab made here from running in the scene.
            holder.SetActive(false);
            var prefab = Child(holder, name, typeof(RectTransform));
            foreach (string part in parts) Part(prefab, part);
            return prefab;
        }

        // The base UI on the cover factory's data (two slots; 1x1 covers at the given level, at 1 capacity 3, 600 s for 100 coins; 500 coins, 50 HC).
        internal static GameObject CoverUi(int coverLevel = 1)
        {
            DataTests.CoverFactory(coverLevel: coverLevel);
            var root = BaseUi();
            UpgradeUi(root);
            Screen<MilitaryBaseActionButtonsScreen>(root);
            return root;
        }

        // Starts the scene: the base's buttons, then the given screens open.
        internal static void Open(GameObject root, params BaseUnityUIScreen[] screens)
        {
            root.SetActive(true);
            // Two frames let the activated scene start before the action buttons screen opens.
            EngineLoop.RunFrames(2);
            // The action buttons screen is found even while inactive, since it is opened from a
            // closed state.
            root.GetComponentInChildren<MilitaryBaseActionButtonsScreen>(true).OpenScreen();
            EngineLoop.RunFrames(30);
            // The given screens open only after the base's buttons have opened.
            foreach (BaseUnityUIScreen screen in screens) screen.OpenScreen();
            EngineLoop.RunFrames(30);
        }

        /// <summary>
        /// The row and slot prefabs of the cover factory share these parts.
        /// </summary>
        static readonly string[] CoverParts = { "cover_animator:Animator", "cover_image:Image", "cover_name:Text", "cover_button:PressureButton", "created_covers_status:Text" };

        // The cover factory's screen as its prefab holds it: a row per cover type and a slot per cover in production (both from prefabs), the drag indicator.
        internal static BuildingScreenCover CoverFactoryScreen(GameObject root, params string[] parts)
        {
            var screen = Screen<BuildingScreenCover>(root, BuildingScreenIds.Concat(new[] { "capacity_text:Text", "unit_info_indicator_parent:RectTransform", "unit_creation_slot_parent:RectTransform" }).Concat(parts).ToArray());
            DragIndicator(screen.gameObject);
            screen.gameObject.AddComponent<UnitCreationStartByDragIndicatorParent>();
            var row = Prefab("unit_info", CoverParts.Append("unit_creation_start_by_drag:UnitCreationStartByDrag").ToArray());
            Set(screen.gameObject.AddComponent<BuildingScreenCoverUnitInfo>(), "_UnitInfoIndicatorPrefab", row.AddComponent<BuildingScreenCoverUnitInfoIndicator>());
            var slot = Prefab("build_slot", CoverParts.Concat(new[] { "building_timer_label:Text", "cancel_build_button:Button", "enable_when_creating_cover:RectTransform",
                "enable_when_not_creating_cover:RectTransform", "building_progress_image:Image", "inversed_building_progress_image:Image" }).ToArray());
            // The slot prefab is a dynamic screen component.
            slot.AddComponent<DynamicScreenComponent>();
            Set(screen.gameObject.AddComponent<BuildingScreenCoverBuildCoversIndicatorManager>(), "_BuildCoverIndicatorPrefab", slot.AddComponent<BuildingScreenCoverBuildCoverIndicator>());
            return screen;
        }

        // The status bar with the hard currency and both soft currencies, the commander's avatar, and the settings and intelligence screens it checks;
        // returns its coins label.
        internal static Text StatusBar(GameObject root)
        {
            MetaScreenTests.Settings(root.GetComponent<UIRoot>());
            ScreenTests.AddScreen<IntelligenceScreen>(root.GetComponent<UIRoot>(), new string[0]);
            var bar = MetaScreenTests.StatusBar(root.GetComponent<UIRoot>(), out _, out Text coins);
            MetaScreenTests.CurrencyIndicator<PlayerStatusBarSoftCurrencyIndicatorBase>(bar.transform, "soft_currency_indicator", i => Set(i, "_SoftCurrencyType", SoftCurrencyType.Resources));
            return coins;
        }

        // The gained-currency screen with an indicator prefab (animator, scale and flight transitions) for each currency, three of each at most.
        internal static GainedCurrencyAnimScreen CurrencyAnim(GameObject root)
        {
            var screen = Screen<GainedCurrencyAnimScreen>(root, "indicators_parent:RectTransform");
            var indicator = Prefab("currency_indicator", "animator:Animator", "scale_transition:ScaleTransition", "position_transition:CombinedRectScreenTransition").AddComponent<GainedCurrencyAnimIndicator>();
            // The handler fields are private, and their element type is read from the field, so
            // the handlers are built by reflection, not by name.
            FieldInfo hc = typeof(GainedCurrencyAnimScreen).GetField("_HardCurrencyIndicatorsHandler", BindingFlags.Instance | BindingFlags.NonPublic);
            // There is one handler per slot. Index 0 is the hard currency, index 1 is experience,
            // and the rest are the soft currencies in order. With two soft currencies that makes
            // four handlers, and the soft ones are handlers 2 and 3.
            var handlers = Array.CreateInstance(hc.FieldType, SoftCurrency.Count + 2);
            for (int i = 0; i < handlers.Length; i++)
            {
                object handler = Activator.CreateInstance(hc.FieldType);
                // Every handler shares the one indicator prefab, and none flies more than three
                // indicators at once.
                Set(handler, "_IndicatorPrefab", indicator);
                Set(handler, "_MaxIndicators", 3);
                handlers.SetValue(handler, i);
            }
            hc.SetValue(screen, handlers.GetValue(0));
            Set(screen, "_ExperienceIndicatorsHandler", handlers.GetValue(1));
            var soft = Array.CreateInstance(hc.FieldType, SoftCurrency.Count);
            // The soft-currency handlers are the tail of the array, copied from index 2 onwards.
            Array.Copy(handlers, 2, soft, 0, SoftCurrency.Count);
            // The soft-currency handler object already exists on the screen. Only its _Data is
            // replaced with the copied handlers.
            Set(typeof(GainedCurrencyAnimScreen).GetField("_SoftCurrencyIndicatorsHandler", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen), "_Data", soft);
            return screen;
        }

        // The flying currency lands: each indicator's animation ends.
        internal static void Land(GainedCurrencyAnimScreen screen)
        {
            // Each indicator's animation is ended by hand. The frames after that let the
            // gained-currency screen close.
            foreach (var indicator in screen.GetComponentsInChildren<GainedCurrencyAnimIndicator>()) indicator.Animator_FinishAnimation();
            EngineLoop.RunFrames(30);
        }

        // Starts the scene with the status bar (its coins label returned) and the gained-currency screen, and the given screen open.
        static Text OpenWithStatusBar(GameObject root, BaseUnityUIScreen screen, out GainedCurrencyAnimScreen anim)
        {
            Text coins = StatusBar(root);
            anim = CurrencyAnim(root);
            // The status bar opens alongside the screen so that its coins label is live.
            Open(root, screen, root.GetComponentInChildren<PlayerStatusBarScreen>(true));
            return coins;
        }

        // A34: the 1x1 cover screen shows how many covers its building holds; its factory button closes it and opens the cover factory.
        [Fact]
        public void CoverScreenShowsCapacityAndOpensFactory()
        {
            var root = CoverUi();
            var factory = Screen<BuildingScreenCover>(root, BuildingScreenIds.Append("capacity_text:Text").ToArray());
            var screen = Screen<BuildingScreenCover1x1>(root, BuildingScreenIds.Concat(new[] { "capacity_text:Text", "cover_factory_button:Button", "unit_name_text:Text", "unit_image:Image" }).ToArray());
            Open(root, screen);
            // At cover level 1 the 1x1 building holds three covers.
            Assert.Equal("3", Find(screen.gameObject, "capacity_text").GetComponent<Text>().text);

            Find(screen.gameObject, "cover_factory_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(30);
            Assert.True(factory.IsOpenedOrOpening);
            Assert.False(screen.IsOpenedOrOpening);
        }

        // A34: a cover in production shows in its factory slot with its time left; cancelled there, half its coins come back, flying to the status bar,
        // which shows them once they land.
        [Fact]
        public void CoverSlotCancelRefundsCoinsAnimated()
        {
            var root = CoverUi();
            var screen = CoverFactoryScreen(root);
            Text coins = OpenWithStatusBar(root, screen, out GainedCurrencyAnimScreen anim);
            GameData data = GameData.Get();
            data.CoverBuildingDataHandler.CreateCover(data.Cover1x1DataHandler);
            EngineLoop.RunFrames(1);
            Transform slot = Find(screen.gameObject, "unit_creation_slot_parent").GetChild(0);
            // While a cover is in production, the slot shows its creating part.
            Assert.True(slot.Find("enable_when_creating_cover").gameObject.activeSelf);
            // The cover takes 600 s, which reads 10:00.
            Assert.Equal("10:00", slot.Find("building_timer_label").GetComponent<Text>().text);

            slot.Find("cancel_build_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(1);
            // Cancelling frees slot 0.
            Assert.False(data.CoverBuildingDataHandler.IsCreatingCover(0));
            // The cover costs 100 of the 500 coins, leaving 400. Half of the 100 comes back on
            // cancel, so the total is 450.
            Assert.Equal(450, data.PlayerDataHandler.Coins);
            Assert.True(anim.IsOpenedOrOpening);
            // The coins are already 450 in the data. The label still shows 400 while the refund is
            // in flight.
            Assert.Equal("400", coins.text);
            Land(anim);
            // The label catches up only once the flying indicators land.
            Assert.Equal("450", coins.text);
            Assert.False(anim.IsOpenedOrOpening);
        }

        // B11: a tap on the 1x1 covers starts one, for its coins, and the capacity gauge shows one slot of two free; a long press fills the free slots.
        [Fact]
        public void CoverTapBuildsOneAndLongPressBuildsAll()
        {
            var root = CoverUi();
            var screen = CoverFactoryScreen(root);
            var gauge = Part(screen.gameObject, "capacity_gauge:RectTransform");
            foreach (string id in new[] { "capacity_animator:Animator", "capacity_text:Text", "max_capacity_text:Text", "capacity_indicator_progress_image:Image" }) Part(gauge, id);
            gauge.AddComponent<BuildingScreenCoverCapacityIndicator>();
            Open(root, screen);
            GameData data = GameData.Get();
            // The 1x1 row's cover button is a PressureButton, so it can take both a tap and a long
            // press.
            var button = Find(screen.gameObject, "unit_info_indicator_parent/Cover1x1/cover_button").GetComponent<PressureButton>();

            button.onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.Equal(1, data.CoverBuildingDataHandler.CalculateCurrentlyCreatedCoversCount());
            // One 1x1 cover costs 100 of the 500 coins.
            Assert.Equal(400, data.PlayerDataHandler.Coins);
            // One of the two slots is used, so the gauge reads one free out of two.
            Assert.Equal(("1", "2"), (Find(gauge, "capacity_text").GetComponent<Text>().text, Find(gauge, "max_capacity_text").GetComponent<Text>().text));

            // A long press fills only the free slots. Here that is one more, for two in
            // production.
            button._OnBeginPressureTouch.Invoke();
            EngineLoop.RunFrames(1);
            Assert.Equal(2, data.CoverBuildingDataHandler.CalculateCurrentlyCreatedCoversCount());
            // Both slots are busy, so no capacity is left free.
            Assert.Equal("0", Find(gauge, "capacity_text").GetComponent<Text>().text);
        }

        // The 1x1 cover screen with its status panel (health, armor, CP, stock, free capacity, elite status).
        static BuildingScreenCover1x1 CoverStatusScreen(GameObject root)
        {
            var screen = Screen<BuildingScreenCover1x1>(root, BuildingScreenIds.Concat(new[] { "capacity_text:Text", "cover_factory_button:Button", "cover_status_animator:Animator",
                "cover_health_value_label:Text", "cover_damage_reduction_value_label:Text", "cover_command_points_value_text:Text", "covers_in_stock_count_value_label:Text", "status_label:Text",
                "free_capacity_text:Text", "purchase_elite_status_button:Button", "open_cover_institute_screen_button:Button" }).ToArray());
            Set(screen.gameObject.AddComponent<CoverCurrentStatusUI>(), "_BuildingScreenData", ScriptableObject.CreateInstance<BuildingScreenData>());
            return screen;
        }

        // B10: the 1x1 cover screen's status shows the stock and free capacity; at level 2, where the covers' skills open, the elite status
        // is bought for its shipped hard-currency price, and its institute button opens the cover factory.
        [Fact]
        public void CoverStatusBuysEliteStatusAndOpensInstitute()
        {
            var root = CoverUi(2);
            var factory = Screen<BuildingScreenCover>(root, BuildingScreenIds.Append("capacity_text:Text").ToArray());
            var screen = CoverStatusScreen(root);
            // The base scene's root prepares its screens (the boot's purchase box root is not the scene's).
            typeof(UIRoot).GetField("_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Open(root, screen);
            // At cover level 2 the stock is empty and four covers can still be held.
            Assert.Equal(("0", "4", "Standard"), (Find(screen.gameObject, "covers_in_stock_count_value_label").GetComponent<Text>().text,
                Find(screen.gameObject, "free_capacity_text").GetComponent<Text>().text, Find(screen.gameObject, "status_label").GetComponent<Text>().text));

            Find(screen.gameObject, "purchase_elite_status_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(30);
            Assert.True(GameData.Get().Cover1x1DataHandler.SkillTree.EliteStatusUnlocked);
            // The elite status costs 10 of the 50 HC at boot, leaving 40.
            Assert.Equal(40, GameData.Get().PlayerDataHandler.HardCurrency);
            Assert.Equal("Elite", Find(screen.gameObject, "status_label").GetComponent<Text>().text);

            Find(screen.gameObject, "open_cover_institute_screen_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(30);
            Assert.True(factory.IsOpenedOrOpening);
            Assert.False(screen.IsOpenedOrOpening);
        }

        /// <summary>
        /// These are the parts of the cover factory's create-all panel, in both speed-up modes,
        /// with its boost.
        /// </summary>
        static readonly string[] CreateAllParts = { "instant_create_all_hc_label:Text", "speed_up_creating_hc_label:Text", "boost_button_text:Text", "remaining_boost_text_1:Text",
            "remaining_boost_text_2:Text", "boost_description_text:Text", "instant_create_all_hc_button:Button", "instant_create_all_by_watching_ads_button:Button", "speed_up_creating_hc_button:Button",
            "speed_up_creating_by_watching_ads_button:Button", "boost_button:Button", "enable_on_instant_create_cover_mode:RectTransform", "enable_on_speed_up_cover_creating_mode:RectTransform",
            "enable_on_boost_active:RectTransform", "enable_on_boost_inactive:RectTransform", "boost_remaining_time_indicator_image:Image" };

        // C9: the HUD's free-capacity badge shows while covers can be built and opens the factory; its create-all panel prices finishing the covers
        // in production, and bought after the purchase box they are in stock.
        [Fact]
        public void CoverFactoryFinishesAllCoversForHardCurrency()
        {
            var root = CoverUi();
            var screen = CoverFactoryScreen(root, CreateAllParts);
            // The create-all panel reads the parts added from CreateAllParts.
            screen.gameObject.AddComponent<BuildingScreenCoverCreateAllGui>();
            var badge = new GameObject("cover_badge");
            Child(badge, "free_cover_capacity_indicator");
            var indicator = badge.AddComponent<CoverInstituteFreeCoverCapacityIndicator>();
            Open(root);
            // With empty slots at boot, the free-capacity badge shows.
            Assert.True(Find(badge, "free_cover_capacity_indicator").gameObject.activeSelf);
            indicator.OnClickedOnIndicator();
            EngineLoop.RunFrames(30);
            Assert.True(screen.IsOpenedOrOpening);

            GameData data = GameData.Get();
            // Create-all fills both slots with 1x1 covers, so finishing them leaves two in stock.
            data.CoverBuildingDataHandler.CreateAllCovers(data.Cover1x1DataHandler);
            EngineLoop.RunFrames(1);
            int cost = data.CoverBuildingDataHandler.CalculateInstantCreateAllCoversCostHC();
            Assert.True(cost > 0);
            Assert.Equal(cost.ToString(), Find(screen.gameObject, "instant_create_all_hc_label").GetComponent<Text>().text);
            Find(screen.gameObject, "instant_create_all_hc_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(30);
            DataTests.ConfirmPurchase();
            Assert.Equal(2, data.Cover1x1DataHandler.GetCreatedCoversCount());
            Assert.Equal(50 - cost, data.PlayerDataHandler.HardCurrency);
        }

        // C9: create-all with no cover in production is refused with a warning; nothing is spent.
        [Fact]
        public void CoverCreateAllWithNothingInProductionWarns()
        {
            var root = CoverUi();
            var screen = CoverFactoryScreen(root, CreateAllParts);
            screen.gameObject.AddComponent<BuildingScreenCoverCreateAllGui>();
            Open(root, screen);

            Find(screen.gameObject, "instant_create_all_hc_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(30);
            // The warning popup opens and the purchase box never does, so the 50 HC at boot stay
            // untouched.
            Assert.True(SimpleMessagePopup.Get().IsOpenedOrOpening);
            Assert.False(GamePurchaseMessageBoxScreen.Get().IsOpenedOrOpening);
            Assert.Equal(50, GameData.Get().PlayerDataHandler.HardCurrency);
        }

        // D29: the progress bar over the cover factory shows while a cover is built, with its time left, and hides once it is done.
        [Fact]
        public void CoverFactoryProgressBarShowsWhileBuilding()
        {
            GameData data = DataTests.CoverFactory();
            var root = UiRoot();
            var hud = Screen<HUDScreen>(root);
            // The camera is tagged MainCamera so that Camera.main finds it.
            new GameObject("camera", typeof(Camera)).tag = "MainCamera";
            var bar = new GameObject("special_bar", typeof(RectTransform));
            var barRoot = Child(bar, "special_bar_root", typeof(RectTransform));
            Part(Part(barRoot, "bar_special:ProgressBarHUDComponent"), "progress_image:Image");
            Part(barRoot, "time_remaining_special:Text");
            Part(barRoot, "special_icon:Image");
            var building = new GameObject("cover_factory");
            // The building stays inactive until the HUD is open, so its anchor starts with the HUD
            // already shown.
            building.SetActive(false);
            var anchor = Child(building, "progress_bar_anchor");
            Set(anchor.AddComponent<HUDWorldSpaceAnchor>(), "_UIPrefab", bar);
            anchor.AddComponent<HUDBuildingSpecialProgressBarCover>();
            root.SetActive(true);
            EngineLoop.RunFrames(1);
            hud.OpenScreen();
            building.SetActive(true);
            EngineLoop.RunFrames(2);
            // The anchor shows its own instance of the bar prefab, so the checks read that
            // instance, not bar.
            GameObject shown = anchor.GetComponent<HUDWorldSpaceAnchor>().UIPrefabInstance;
            // With no cover being built, the bar's root stays hidden.
            Assert.False(shown.transform.Find("special_bar_root").gameObject.activeSelf);

            data.CoverBuildingDataHandler.CreateCover(data.Cover1x1DataHandler);
            EngineLoop.RunFrames(1);
            Assert.True(shown.transform.Find("special_bar_root").gameObject.activeSelf);
            // The HUD bar reads 9:59 for the same 600 s cover that the factory slot reads as
            // 10:00.
            Assert.Equal("9:59", shown.transform.Find("special_bar_root/time_remaining_special").GetComponent<Text>().text);

            // The instant finish is also an HC purchase, so it waits for the purchase box. The bar
            // hides once the box is confirmed.
            data.CoverBuildingDataHandler.InstantlyFinishCoverCreation(0);
            DataTests.ConfirmPurchase();
            Assert.False(shown.transform.Find("special_bar_root").gameObject.activeSelf);
        }

        // D33: a hospital bed shows the soldier healing with its time left; a tap on it cancels the healing, half the coins coming back,
        // flying to the status bar, which shows them once they land.
        [Fact]
        public void HospitalBedCancelRefundsCoinsAnimated()
        {
            var screen = HospitalUi(1, out GameObject root);
            GameData data = GameData.Get();
            // The beds are laid out under this parent, one per occupied bed.
            Part(screen.gameObject, "unit_creation_slot_parent:RectTransform");
            var bed = Prefab("bed", "soldier_animator:Animator", "soldier_name_label:Text", "soldier_icon:Image", "soldier_button:Button", "remaining_time_label:Text", "instant_heal_button:Button",
                "activate_when_healed:RectTransform", "deactivate_when_healed:RectTransform", "healing_progress_image:Image", "inversed_healing_progress_image:Image");
            Set(screen.gameObject.AddComponent<BuildingScreenHospitalHealedSoldiers>(), "_HealedSoldierIndicatorPrefab", bed.AddComponent<BuildingScreenHospitalHealedSoldierIndicator>());
            Text coins = OpenWithStatusBar(root, screen, out GainedCurrencyAnimScreen anim);
            data.HospitalDataHandler.StartHealingSoldier(data.RiflemanDataHandler);
            EngineLoop.RunFrames(1);
            Transform slot = Find(screen.gameObject, "unit_creation_slot_parent").GetChild(0);
            Assert.True(slot.Find("activate_when_healed").gameObject.activeSelf);
            // The healing lasts a minute.
            Assert.Equal("1:00", slot.Find("remaining_time_label").GetComponent<Text>().text);

            // A tap on the healing soldier in a bed cancels the healing.
            slot.Find("soldier_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.False(data.HospitalDataHandler.IsBedOccupied(0));
            // The bed cost 100 of the 500 coins, leaving 400. Half comes back on cancel, which
            // makes 450.
            Assert.Equal(450, data.PlayerDataHandler.Coins);
            // The label still holds the pre-refund 400 until the indicators land.
            Assert.Equal("400", coins.text);
            Land(anim);
            Assert.Equal("450", coins.text);
            Assert.False(anim.IsOpenedOrOpening);
        }
    }
}
