using System;
using System.Linq;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.BaseScreenTests;

namespace Game.Tests
{
    public class BaseScreenPanelTests : EngineTest
    {
        // A prefab as the project holds it: out of the scene, with the named children ("name:Type") and components.
        static GameObject Prefab(string[] children, params Type[] components)
        {
            // The prefab is named after the first component, so at least one component is
            // required.
            GameObject go = EmplacementTests.Prefab(components[0].Name);
            foreach (string child in children)
            {
                string[] parts = child.Split(':');
                // Unlike the other helpers, this adds no RectTransform and does no lookup in the
                // game assembly. An entry without ":Type" gives a bare child.
                Child(go, parts[0], parts.Length > 1 ? new[] { Type.GetType("UnityEngine.UI." + parts[1] + ", UnityEngine") ?? Type.GetType("UnityEngine." + parts[1] + ", UnityEngine") } : new Type[0]);
            }
            foreach (Type component in components) go.AddComponent(component);
            return go;
        }

        static readonly string[] Graphics = { "unlocked_graphic", "current_graphic", "locked_graphic" };


        // An info popup on the running base UI (the scene orders the UI root's start after the screens'), showing data of the given kind ("name:Type" children for its data component).
        static InfoPopup Popup(GameObject root, Type dataComponent, params string[] children)
        {
            var go = Child(root, "InfoPopup", typeof(RectTransform), typeof(CanvasGroup));
            // The popup is built inactive and activated only at the end, so it and its data
            // component wake with all their children in place.
            go.SetActive(false);
            Child(go, "animator", typeof(Animator));
            Child(go, "close_button", typeof(RectTransform), typeof(Button));
            Child(go, "indicator_target", typeof(RectTransform));
            var data = Child(go, "data_component", typeof(RectTransform));
            // Every data component gets a header, a description and a highlight image besides the
            // given children.
            foreach (string child in new[] { "header_label:Text", "description_label:Text", "highlight_image:Image" }.Concat(children))
            {
                string[] parts = child.Split(':');
                // Types are looked up only in UnityEngine.UI and UnityEngine.
                Child(data, parts[0], new[] { typeof(RectTransform), Type.GetType("UnityEngine.UI." + parts[1] + ", UnityEngine") ?? Type.GetType("UnityEngine." + parts[1] + ", UnityEngine") }.Distinct().ToArray());
            }
            data.AddComponent(dataComponent);
            var popup = go.AddComponent<InfoPopup>();
            go.SetActive(true);
            return popup;
        }

        // D38: the barracks' specialization button selects the soldiers' special ability: the panel names it, shows no
        // stat change (it is always active) and its info popup opens with the specialization.
        [Fact]
        public void SpecializationButtonShowsSpecialAbility()
        {
            var screen = Barracks(null);
            var popup = Popup(screen.transform.parent.gameObject, typeof(InfoPopupGuiDataSoldierSpecialization), "specialization_type_label:Text", "properties_parent:RectTransform");
            foreach (string label in new[] { "selected_skill_name_label", "selected_skill_description_label", "change_skill_button_label", "change_skill_cost_label", "health_value_change_label",
                "damage_value_change_label", "armor_value_change_label", "movement_speed_value_change_label", "range_value_change_label", "command_points_value_change_label" })
            {
                // Each label starts as "?", so a label that ends up empty shows that the panel
                // cleared it.
                Child(screen.gameObject, label, typeof(RectTransform), typeof(Text)).GetComponent<Text>().text = "?";
            }
            Child(screen.gameObject, "button_animator", typeof(Animator));
            Child(screen.gameObject, "change_skill_button", typeof(RectTransform), typeof(Button));
            Child(screen.gameObject, "specialization_a_button", typeof(RectTransform), typeof(Animator), typeof(Button), typeof(BuildingScreenSoldierSpecializationButton));
            // Cleared after the children above are added, so the screen's lookup runs again and
            // finds them.
            screen.GetComponent<NewRequiredComponentsWithID>().Initialized = false;
            var panel = screen.gameObject.AddComponent<SoldierSpecializationUI>();
            Set(panel, "_SoldierData", GameData.Get().RiflemanDataHandler);
            Set(screen.GetComponent<SoldierPropertyChangeIndicatorUI>(), "_BuildingScreenData", ScriptableObject.CreateInstance<BuildingScreenData>());
            EngineLoop.RunFrames(2);
            screen.OpenScreen();
            EngineLoop.RunFrames(30);

            Find(screen.gameObject, "specialization_a_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(30);

            // "Burst Fire" and, below, "Attack" are the shipped texts of specialization a.
            Assert.Equal("Burst Fire", Find(screen.gameObject, "selected_skill_name_label").GetComponent<Text>().text);
            Assert.False(Find(screen.gameObject, "change_skill_button").GetComponent<Button>().interactable);
            // The label is empty, not "?", because the special ability changes no stat.
            Assert.Equal("", Find(screen.gameObject, "health_value_change_label").GetComponent<Text>().text);
            Assert.True(popup.IsOpenedOrOpening);
            Assert.Equal("Attack", Find(popup.gameObject, "data_component/specialization_type_label").GetComponent<Text>().text);
        }

        // An info button on the base UI, its general popup data with the given header key and popup id.
        static Button InfoButton(GameObject root, string header, string popupID)
        {
            var button = Screen<InfoPopupButtonGeneral>(root, "info_popup_button:Button", "info_popup_target_transform:RectTransform");
            // There is no description and there are no modifier flags; only the header key and the
            // popup id vary.
            var data = new InfoPopupGuiDataGeneral.GeneralData { _Header = new LocalisedString(header), _Description = new LocalisedString(), _PopupModifierFlags = "", _InfoPopupID = popupID };
            Set(button, "_InfoPopupData", data);
            return Find(button.gameObject, "info_popup_button").GetComponent<Button>();
        }

        // D40: a tooltip meant for a popup the scene lacks (another popup id) opens nothing and is reported.
        [Fact]
        public void InfoButtonWithoutMatchingPopupOpensNothing()
        {
            Data(1);
            var root = BaseUi();
            root.SetActive(true);
            EngineLoop.RunFrames(2);
            var popup = Popup(root, typeof(InfoPopupGuiDataGeneral));
            // The popup is built for general data, but the button asks for popup id "shop", which
            // no popup in the scene has.
            Button button = InfoButton(root, "SOLDIER_STATUS_ELITE", "shop");
            // Capturing starts before the frames and the click, so an error logged during them is
            // kept.
            var errors = CaptureLog(LogType.Error);
            EngineLoop.RunFrames(2);

            button.onClick.Invoke();
            EngineLoop.RunFrames(30);

            Assert.False(popup.IsOpenedOrOpening);
            // Only the start of the message is matched.
            Assert.Contains(errors, e => e.StartsWith("InfoPopupManager: No info popup can show data"));
        }
    


        // Adds the named children ("name:Type") to a part of a screen, then the part's component.
        static T Part<T>(GameObject go, params string[] children) where T : Component
        {
            foreach (string child in children)
            {
                string[] parts = child.Split(':');
                Child(go, parts[0], new[] { typeof(RectTransform), Type.GetType("UnityEngine.UI." + parts[1] + ", UnityEngine") ?? Type.GetType("UnityEngine." + parts[1] + ", UnityEngine") }.Distinct().ToArray());
            }
            // AddComponent on an active object wakes the component at once, so the children are
            // added first.
            return go.AddComponent<T>();
        }

        static readonly string[] Card = { "animator:Animator", "name_label:Text", "icon_image:Image", "level_label:Text" };

        // The base UI running with the given building, its buttons open.
        static GameObject RunningBase<T>() where T : MilitaryBaseBuildingBase
        {
            var root = BaseUi();
            UpgradeUi(root);
            var buttons = Screen<MilitaryBaseActionButtonsScreen>(root);
            var building = Building<T>();
            root.SetActive(true);
            building.gameObject.SetActive(true);
            EngineLoop.RunFrames(2);
            buttons.OpenScreen();
            // The buttons screen gets 30 frames to open before the caller opens the building's
            // screen.
            EngineLoop.RunFrames(30);
            return root;
        }

        // A building's upgrade screen under an inactive holder, named, with the given children ("name:Type"), the upgrade card's parts
        // on the named one and the coins indicator of its cost (returned).
        static T UpgradeScreen<T, TCard>(string card, out GameObject coins, params string[] children) where T : Component where TCard : Component
        {
            // The holder is inactive, so nothing on the screen wakes while it is being put
            // together.
            var holder = new GameObject("holder", typeof(RectTransform));
            holder.SetActive(false);
            var screen = Screen<T>(holder, new[] { "building_name:Text", "building_info_button:Button", "close_screen_button:Button", "building_level_label:Text",
                "building_image_gui:BuildingImageGui", "building_level_up_button:Button" }.Concat(children).ToArray());
            Set(screen, "_BuildingNameTextComponentID", "building_name");
            Part<TCard>(Find(screen.gameObject, card).gameObject, Card);
            // upgrade_cost_currency_gui must be among the given children, or Find returns null
            // here.
            coins = Child(Find(screen.gameObject, "upgrade_cost_currency_gui").gameObject, "coins_value_indicator", typeof(RectTransform));
            Part<IntegerValueIndicatorWithStatusAndIconUI>(coins, "animator:Animator", "value_label:Text", "icon:RectTransform");
            // Added after its coins indicator exists.
            Find(screen.gameObject, "upgrade_cost_currency_gui").gameObject.AddComponent<CurrencyValuesGUI>();
            return screen;
        }

        // D32: the workshop's screen puts its first emplacement on the card: name, next level, upgrade cost; the card's
        // upgrade button starts the upgrade and pays the coins.
        [Fact]
        public void WorkshopCardShowsEmplacementAndUpgradesIt()
        {
            PlayerPrefs.SetString("Workshop/BuildingLevel", "1");
            PlayerPrefs.SetString("Emplacement/TurretMachinegun/Level", "1");
            // With 150 coins and a 100-coin upgrade, 150 − 100 = 50 remain after the click.
            UnbuiltVault(150);
            var machineGun = GameData.Get().TurretMachinegunDataHandler;
            var root = RunningBase<MilitaryBaseBuildingWorkshop>();
            // The screen joins the running UI whole, so its parts start before it first opens (as the scene orders the UI root's start last).
            var screen = UpgradeScreen<BuildingScreenWorkshop, EmplacementGuiData>("upgrade_emplacement_gui_data", out GameObject coins, "emplacement_indicator_parent:RectTransform", "upgrade_emplacement_gui_data:RectTransform",
                "upgrade_cost_currency_gui:RectTransform", "emplacement_property_indicator:RectTransform");
            Part<EmplacementPropertyStatusIndicator>(Find(screen.gameObject, "emplacement_property_indicator").gameObject, "property_value_label:Text", "property_value_change_label:Text", "property_value_progress_image:Image");
            Part<EmplacementGuiDataExtendedWithUpgrade>(screen.gameObject, Card.Concat(new[] { "next_level_label:Text", "description_label:Text", "upgrade_button:Button" }).ToArray());
            var indicators = screen.gameObject.AddComponent<BuildingScreenWorkshopEmplacementIndicators>();
            Set(indicators, "_IndicatorPrefab", Prefab(Card.Concat(new[] { "button:Button" }).ToArray(), typeof(EmplacementIndicator)).GetComponent<EmplacementIndicator>());
            // false keeps the screen's local layout. Joining the active root wakes the screen
            // whole.
            screen.transform.SetParent(root.transform, false);
            EngineLoop.RunFrames(2);

            screen.OpenScreen();
            EngineLoop.RunFrames(30);
            Assert.Equal(machineGun.EmplacementName, Find(screen.gameObject, "name_label").GetComponent<Text>().text);
            // The save puts the emplacement at level 1, so the next level reads "2".
            Assert.Equal("2", Find(screen.gameObject, "next_level_label").GetComponent<Text>().text);
            Assert.Equal("100", coins.transform.Find("value_label").GetComponent<Text>().text);

            Find(screen.gameObject, "upgrade_button").GetComponent<Button>().onClick.Invoke();
            Assert.True(machineGun.IsUpgrading());
            Assert.Equal(50, GameData.Get().PlayerDataHandler.Coins);
        }
    

        // D31: the arsenal's screen lists its commander abilities and puts the first on the card with its level, next level and
        // upgrade cost; the card's upgrade button starts the upgrade for coins.
        [Fact]
        public void ArsenalCardShowsAbilityAndUpgradesIt()
        {
            PlayerPrefs.SetString("Arsenal/BuildingLevel", "1");
            // With 500 coins and a 100-coin upgrade, 400 remain.
            UnbuiltVault(500);
            var root = RunningBase<MilitaryBaseBuildingArsenal>();
            // The screen joins the running UI whole, so its parts start before it first opens (as the scene orders the UI root's start last).
            var screen = UpgradeScreen<BuildingScreenArsenal, CommanderAbilityGuiData>("upgrade_commander_ability_gui_data", out GameObject coins, "commander_ability_indicator_parent:RectTransform", "upgrade_commander_ability_gui_data:RectTransform",
                "upgrade_cost_currency_gui:RectTransform", "upgrade_duration_indicator_parent:RectTransform", "upgrade_in_progress_indicator_parent:RectTransform", "ability_property_indicator:RectTransform");
            Part<CommanderAbilityPropertyStatusIndicator>(Find(screen.gameObject, "ability_property_indicator").gameObject, "property_value_label:Text", "property_value_change_label:Text", "property_value_progress_image:Image");
            Part<CommanderAbilityGuiDataExtendedWithUpgradeButton>(screen.gameObject, Card.Concat(new[] { "next_level_label:Text", "description_label:Text", "upgrade_button:Button", "upgrade_duration_text:Text" }).ToArray());
            var indicators = screen.gameObject.AddComponent<CommanderAbilitiesIndicators>();
            Set(indicators, "_IndicatorPrefab", Prefab(Card.Concat(new[] { "button:Button" }).ToArray(), typeof(CommanderAbilityIndicator)).GetComponent<CommanderAbilityIndicator>());
            Set(indicators, "_EmptyIndicatorPrefab", EmplacementTests.Prefab("empty_slot").transform);
            screen.transform.SetParent(root.transform, false);
            EngineLoop.RunFrames(2);

            screen.OpenScreen();
            EngineLoop.RunFrames(30);
            CommanderAbilityDataHandler ability = GameData.Get().ArsenalBuildingDataHandler.GetCommanderAbilityHandler(0);
            // The parent holds six indicators, abilities and empty slots together.
            Assert.Equal(6, Find(screen.gameObject, "commander_ability_indicator_parent").childCount);
            // The path picks the card's level label, because the screen root has its own
            // level_label from the extended part.
            Assert.Equal("1", Find(screen.gameObject, "upgrade_commander_ability_gui_data/level_label").GetComponent<Text>().text);
            Assert.Equal("2", Find(screen.gameObject, "next_level_label").GetComponent<Text>().text);
            Assert.Equal("100", coins.transform.Find("value_label").GetComponent<Text>().text);

            Find(screen.gameObject, "upgrade_button").GetComponent<Button>().onClick.Invoke();
            Assert.True(ability.IsUpgrading());
            Assert.Equal(400, GameData.Get().PlayerDataHandler.Coins);
        }
    

        // A36: a building's slots still locked show one indicator per slot a later level brings; a slot's info button
        // explains the building level it needs.
        [Fact]
        public void LockedSlotExplainsBuildingLevelNeeded()
        {
            Data(1);
            var root = BaseUi();
            var parent = Child(Screen<BuildingScreenWorkshop>(root).gameObject, "slots_parent", typeof(RectTransform));
            root.SetActive(true);
            EngineLoop.RunFrames(2);
            // A plain object, not a component, so its prefab is set through Set.
            var slots = new PromotedLevelUpSlotIndicatorList();
            Set(slots, "_PromotedLevelUpSlotIndicatorPrefab", Prefab(new[] { "animator:Animator", "level_label:Text", "unlock_info_button:Button", "purchase_slot_button:Button",
                "purchase_slot_cost_hc_label:Text", "purchase_slot_parent:RectTransform" }, typeof(PromotedLevelUpSlotIndicator)).GetComponent<PromotedLevelUpSlotIndicator>());

            // With 1 and 3, the list shows indicators for levels 2 and 3. "Hospital" is the
            // building name used in the message.
            slots.Configure(1, 3, level => level, parent.transform, 0, "Hospital");

            // Passing true counts inactive indicators too.
            Assert.Equal(new[] { "2", "3" }, parent.GetComponentsInChildren<PromotedLevelUpSlotIndicator>(true).Select(i => i.transform.Find("level_label").GetComponent<Text>().text).ToArray());
            parent.transform.GetChild(0).Find("unlock_info_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(1);
            // The key is looked up as spelled. The message names the building and level 2, which
            // comes from the first indicator.
            Assert.Equal(Localisation.Get().GetString("BUILDING_LEVEL_REQUIRED_FOR_SLOR", "Hospital", 2), Find(root, "SimpleMessagePopup/message_text").GetComponent<Text>().text);
        }
    

        // B36: the scrapyard's screen shows its free scouts; a scout-mission card there shows the mission's name, duration
        // and the scouts it needs.
        [Fact]
        public void ScoutMissionCardShowsMission()
        {
            PlayerPrefs.SetString("Scrapyard/BuildingLevel", "1");
            UnbuiltVault(0);
            var root = BaseUi();
            UpgradeUi(root);
            var buttons = Screen<MilitaryBaseActionButtonsScreen>(root);
            var screen = Screen<BuildingScreenScrapyard>(root, "building_name:Text", "building_info_button:Button", "close_screen_button:Button", "building_level_label:Text",
                "building_image_gui:BuildingImageGui", "building_level_up_button:Button", "capacity_value_label:Text", "mission_card:RectTransform");
            Set(screen, "_BuildingNameTextComponentID", "building_name");
            screen.gameObject.AddComponent<ScreenRequiredComponentsWithID>();
            screen.gameObject.AddComponent<UpdateBlock>();
            var card = Part<ScrapyardScoutMissionDataGui>(Find(screen.gameObject, "mission_card").gameObject, "mission_indicator_animator:Animator", "mission_name_label:Text",
                "mission_description_label:Text", "mission_duration_value_label:Text", "mission_required_scouts:Text");
            var building = Building<MilitaryBaseBuildingScrapyard>();
            root.SetActive(true);
            building.gameObject.SetActive(true);
            EngineLoop.RunFrames(2);
            buttons.OpenScreen();
            EngineLoop.RunFrames(30);

            screen.OpenScreen();
            EngineLoop.RunFrames(30);
            // The card is given the first shipped scout mission directly, not through a selection.
            card.SetData(GameData.Get().ScrapyardDataHandler._ScoutMissions[0]);

            // Level 1 brings six scouts, and none are out.
            Assert.Equal("6/6 scouts", Find(screen.gameObject, "capacity_value_label").GetComponent<Text>().text);
            Assert.Equal("Scrap run", Find(card.gameObject, "mission_name_label").GetComponent<Text>().text);
            // The first mission lasts 30 minutes, formatted as the game formats static times.
            Assert.Equal(TimeUtils.FormatStaticTime(30 * 60), Find(card.gameObject, "mission_duration_value_label").GetComponent<Text>().text);
            // It needs two of the six scouts.
            Assert.Equal("2", Find(card.gameObject, "mission_required_scouts").GetComponent<Text>().text);
        }
    }
}
