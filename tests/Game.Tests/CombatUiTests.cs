/*
 * Drives the combat HUD and pre-battle screens the way a player would, by invoking button onClick
 * handlers and stepping the engine loop, then checks mission state, fill amounts, active flags and
 * texts. Widgets are built by hand in the shape their prefabs hold (Widget, Gameplay, Selection),
 * and serialized or non-public state is filled in through reflection, including starting a mission
 * without its camera flythrough (StartMission). Each test first builds a battle, then the screens
 * it needs, and lets a frame or two pass before interacting so the components can finish their
 * setup.
 */
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.BattleTests;

namespace Game.Tests
{
    public class CombatUiTests : EngineTest
    {
        // A HUD widget as its prefab holds it: named children with their components, the widget's component last.
        static T Widget<T>(Transform parent, params (string, System.Type)[] ids) where T : Component
        {
            // The RectTransform makes the root a UI object, and it is named after the widget's
            // type.
            var go = new GameObject(typeof(T).Name, typeof(RectTransform));
            // Each (name, type) pair becomes a direct child carrying that component; passing false
            // to SetParent keeps the child's local values instead of its world position.
            foreach (var id in ids) new GameObject(id.Item1, id.Item2).transform.SetParent(go.transform, false);
            // With a null parent the widget stays at the scene root; every caller here passes
            // null.
            if (parent != null) go.transform.SetParent(parent, false);
            // The widget's component is added only after its children exist, because on an active
            // object its Awake runs during AddComponent and can then find them by name.
            return go.AddComponent<T>();
        }

        static Button Child(Component widget, string name)
        {
            // Transform.Find with a plain name searches direct children only, so a missing child
            // gives null and GetComponent then throws.
            return widget.transform.Find(name).GetComponent<Button>();
        }

        // B24: Retreat asks for a confirm first; confirmed, the mission ends as lost.
        [Fact]
        public void RetreatConfirmedLosesTheMission()
        {
            Battle();
            Create<CloudGameController>();
            var retreat = Widget<GameplayScreenRetreatGameButton>(null, ("retreat_button", typeof(Button)), ("confirm_button", typeof(Button)));
            EngineLoop.RunFrames(2);
            Assert.False(Child(retreat, "confirm_button").gameObject.activeSelf);

            // Calling onClick.Invoke goes straight to the button's listeners, without the event
            // system or pointer input.
            Child(retreat, "retreat_button").onClick.Invoke();
            Assert.True(Child(retreat, "confirm_button").gameObject.activeSelf);
            // The first press only reveals the confirm button; no end result exists yet.
            Assert.Null(CombatSceneController.Get().CurrentEndGameResult);

            Child(retreat, "confirm_button").onClick.Invoke();
            // One frame lets the confirmed retreat reach the scene controller's end-of-mission
            // handling.
            EngineLoop.RunFrames(1);
            Assert.Equal(EndGameResult.EndGameState.PlayerLost, CombatSceneController.Get().CurrentEndGameResult.EndState);
            Assert.Equal(CombatSceneController.MissionState.Finished, CombatSceneController.Get().CurrentMissionState);
            // After confirming, the confirm button is no longer interactable, so it cannot be
            // pressed a second time.
            Assert.False(Child(retreat, "confirm_button").interactable);
        }
    
        // The mission starts as the camera's flythrough ends (no selection screens).
        internal static void StartMission(MissionConfiguration mission)
        {
            // The mission data is set before the handler below runs, so the mission is started
            // with this configuration.
            typeof(MissionController).GetProperty("CurrentMissionData").SetValue(MissionController.Get(), mission);
            // Invoking the non-public flythrough-end handler directly stands in for the camera
            // finishing its flythrough.
            typeof(CombatSceneController).GetMethod("OnFlythroughEnded", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(CombatSceneController.Get(), null);
        }

        // B23: single player, the progress bar empties towards the first objective's time and the third star is lost past the second's.
        [Fact]
        public void MissionTimerEmptiesAndLosesAStar()
        {
            Battle();
            Create<CloudGameController>();
            Create<GenericTimeFormatter>();
            Spawn(Team.Friendly, 0, 1);
            StartMission(new MissionConfiguration());
            var timer = Widget<GameplayTimeProgressIndicator>(null, ("indicator_animator", typeof(Animator)), ("progress_indicator_image", typeof(Image)), ("time_text", typeof(Text)),
                ("first_star_animator", typeof(Animator)), ("second_star_animator", typeof(Animator)), ("third_star_animator", typeof(Animator)));
            EngineLoop.RunFrames(2);
            // Only a couple of frames have passed, so the bar is still close to full.
            Assert.True(timer.transform.Find("progress_indicator_image").GetComponent<Image>().fillAmount > 0.99f);
            Assert.True(timer.transform.Find("third_star_animator").GetComponent<Animator>().GetBool("display_star"));

            // Advances 31 seconds of game time in one step.
            EngineLoop.Step(31f);
            // With the default configuration the bar should empty at 70 s: after 31 s, 1 − 31/70 ≈
            // 0.557 remains, checked to two decimals.
            Assert.Equal(1f - 31f / 70f, timer.transform.Find("progress_indicator_image").GetComponent<Image>().fillAmount, 2);
            // 31 s is past the second objective's time, so the third star is lost while the second
            // is kept.
            Assert.True(timer.transform.Find("third_star_animator").GetComponent<Animator>().GetBool("lose_star"));
            Assert.False(timer.transform.Find("second_star_animator").GetComponent<Animator>().GetBool("lose_star"));
        }

        // D19: an objective's world health bar follows its health, drawn on the HUD screen.
        [Fact]
        public void ObjectiveHealthBarFollowsItsHealth()
        {
            Battle();
            // The mission data is set, but the mission itself is never started.
            typeof(MissionController).GetProperty("CurrentMissionData").SetValue(MissionController.Get(), new MissionConfiguration());
            var hud = ScreenTests.AddScreen<HUDScreen>(ScreenTests.BuildRoot(), new string[0]);
            EngineLoop.RunFrames(1);
            hud.OpenScreen();
            // Camera.main finds a camera by the MainCamera tag, so the world-space anchor has a
            // camera to work with.
            new GameObject("camera", typeof(Camera)).tag = "MainCamera";
            var bar = Widget<ProgressBarHUDComponent>(null, ("progress_image", typeof(Image)));
            var objectiveObject = new GameObject("gate");
            // The objective stays inactive while its parts are added and wired, so their Awake and
            // OnEnable wait until the prefab field is set.
            objectiveObject.SetActive(false);
            var objective = objectiveObject.AddComponent<DestructableObjective>();
            var anchor = new GameObject("health_anchor");
            anchor.transform.SetParent(objectiveObject.transform, false);
            Set(anchor.AddComponent<HUDWorldSpaceAnchor>(), "_UIPrefab", bar.gameObject);
            anchor.AddComponent<HUDObjectiveHealth>();
            // Activating it runs the start-up of the objective, the anchor and the health display
            // together, with everything already in place.
            objectiveObject.SetActive(true);
            EngineLoop.RunFrames(2);
            var shown = anchor.GetComponent<HUDWorldSpaceAnchor>().UIPrefabInstance;
            // The bar's instance sits two levels below the HUD screen, under an intermediate
            // parent.
            Assert.Same(HUDScreen.Get().transform, shown.transform.parent.parent);

            objective.TakeDamage(30f);
            EngineLoop.RunFrames(1);
            // 30 damage leaves 0.7 of the health, a fill of 0.7 when the objective's full health
            // is 100.
            Assert.Equal(0.7f, shown.transform.Find("progress_image").GetComponent<Image>().fillAmount, 3);
        }

        // The HUD screen with its deploy button template.
        static GameplayScreen Gameplay(UIRoot root)
        {
            var gameplay = ScreenTests.AddScreen<GameplayScreen>(root, new string[0]);
            var templateObject = new GameObject("spawn_button", typeof(RectTransform), typeof(Image));
            new GameObject("cp_cost", typeof(Text)).transform.SetParent(templateObject.transform, false);
            var template = templateObject.AddComponent<GameplayScreenSpawnButtonUIComponent>();
            // The cost text is stored in the template's field directly, so each spawned copy of
            // the template carries it.
            Set(template, "_CPCostText", template.transform.Find("cp_cost").GetComponent<Text>());
            Set(gameplay, "_SpawnButtonTemplatePrefab", template.gameObject);
            return gameplay;
        }

        // A pre-battle selection screen (units or commander abilities) as its prefab holds it: the card, selected card, slot and
        // empty slot prefabs it fills its lists from, an empty promoted-slot config, and the HQ and arsenal built (two item types each).
        internal static T Selection<T, TCard>(UIRoot root) where T : ItemSelectionScreenBase where TCard : GuiDataComponentBase
        {
            // Building level 1 for the HQ and the arsenal makes them count as built, so their item
            // types are offered.
            Set(GameData.Get().HeadquartersBuildingDataHandler, "_BuildingLevel", 1);
            Set(GameData.Get().ArsenalBuildingDataHandler, "_BuildingLevel", 1);
            // These are the child names the selection screen looks up; a suffix after the colon
            // names the component the child carries.
            var screen = ScreenTests.AddScreen<T>(root, new[] { "next_button:Button", "close_button:Button", "available_items_container", "animated_available_items_container",
                "selected_items_slots_container", "selected_items_indicators_container", "selected_items_scroll_rect:ScrollRect" });
            // The available card and the selected card both hold their item data on a child of the
            // given GUI data type.
            var card = Widget<ItemSelectionScreenBaseAvailableItemIndicator>(null, ("indicated_item_gui_data", typeof(TCard)), ("select_button", typeof(Button)));
            var selected = Widget<ItemSelectionScreenBaseSelectedItemIndicator>(null, ("indicated_item_gui_data", typeof(TCard)), ("unselect_button", typeof(Button)));
            Set(screen, "_AvailableItemIndicatorPrefab", card);
            Set(screen, "_SelectedItemIndicatorPrefab", selected);
            Set(screen, "_SelectedItemSlotPrefab", Widget<SelectedIndicatorSlot>(null, ("unit_icon_parent", typeof(RectTransform))));
            Set(screen, "_EmptyItemSlotPrefab", new GameObject("empty_slot", typeof(RectTransform)));
            // An empty promoted-slot list means no slot is marked as promoted.
            Set(screen, "_SelectedItemsPromotedSlots", new PromotedLevelUpSlotIndicatorList());
            return screen;
        }

        // C15: the soldier selection opens as the flythrough ends; a chosen rifleman gets the HUD's deploy button and Next starts the mission.
        [Fact]
        public void ChosenSoldiersAreDeployableAndNextStartsTheMission()
        {
            var root = ScreenTests.BuildRoot();
            Battle();
            var prefab = new GameObject("rifleman");
            // The prefab stays inactive, so adding the Soldier component does not start a live
            // soldier.
            prefab.SetActive(false);
            Set(prefab.AddComponent<Soldier>(), "_SoldierData", GameData.Get().RiflemanDataHandler);
            // The rifleman's data points back to this prefab, which is what the deploy step
            // spawns.
            Set(GameData.Get().RiflemanDataHandler, "_SpawnPrefab", prefab);
            var gameplay = Gameplay(root);
            var selection = Selection<UnitSelectionScreen, SpawnableUnitGuiData>(root);
            // With this flag on, the end of the flythrough opens the unit selection instead of
            // starting the mission directly.
            Set(CombatSceneController.Get(), "_UseSelectionScreen", true);
            StartMission(new MissionConfiguration());
            EngineLoop.RunFrames(2);
            Assert.True(selection.IsOpenedOrOpening);
            // The rifleman's card is picked out by the data stored in its non-public field,
            // compared by reference to the shipped handler.
            var card = System.Array.Find(selection.GetComponentsInChildren<ItemSelectionScreenBaseAvailableItemIndicator>(),
                c => ReferenceEquals(((SpawnableUnitGuiData)ScreenTests.Get(c, "_IndicatedItemGuiData")).SpawnableUnit, GameData.Get().RiflemanDataHandler));
            Assert.Equal(2, selection.transform.Find("selected_items_slots_container").childCount);

            // Selecting one card fills one slot, so the selected count becomes 1.
            Child(card, "select_button").onClick.Invoke();
            Assert.Equal(1, selection.CalcSelectedItemsCount());
            Child(selection, "next_button").onClick.Invoke();
            EngineLoop.RunFrames(1);
            // After Next the mission runs, the gameplay HUD is open and the selection screen is
            // closed.
            Assert.Equal(CombatSceneController.MissionState.Running, CombatSceneController.Get().CurrentMissionState);
            Assert.True(gameplay.IsOpenedOrOpening);
            Assert.False(selection.IsOpenedOrOpening);
            // The search includes inactive objects, because the deploy button may be hidden; "3"
            // is the rifleman's CP cost.
            Assert.Equal("3", gameplay.GetComponentInChildren<GameplayScreenSpawnButtonUIComponent>(true).transform.Find("cp_cost").GetComponent<Text>().text);
        }

        // C14: the commander ability selection's Next closes it and starts the mission.
        [Fact]
        public void AbilitySelectionNextStartsTheMission()
        {
            var root = ScreenTests.BuildRoot();
            Battle();
            Gameplay(root);
            Spawn(Team.Friendly, 0, 1);
            var abilities = Selection<CommanderSpecialAbilitySelectionScreen, CommanderAbilityGuiData>(root);
            typeof(MissionController).GetProperty("CurrentMissionData").SetValue(MissionController.Get(), new MissionConfiguration());
            EngineLoop.RunFrames(2);
            // The ability selection is opened directly rather than through the flythrough.
            CombatSceneController.Get().EnableCommanderSpecialAbilitySelectionScreen();
            EngineLoop.RunFrames(1);
            Assert.True(abilities.IsOpenedOrOpening);

            Child(abilities, "next_button").onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.False(abilities.IsOpenedOrOpening);
            Assert.Equal(CombatSceneController.MissionState.Running, CombatSceneController.Get().CurrentMissionState);
        }

        // C15: Next with no soldier type chosen is refused with a warning; the mission does not start.
        [Fact]
        public void UnitSelectionWithoutSoldiersIsRefused()
        {
            Battle();
            var root = ScreenTests.BuildRoot();
            var box = ScreenTests.AddScreen<MessageBoxScreen>(root, new[] { "confirm_button:Button", "cancel_button:Button", "message_text:Text", "message_icon_image:Image" });
            // The selection screen is given no card prefabs, so no soldier type can be chosen and
            // Next is pressed with an empty selection.
            var selection = ScreenTests.AddScreen<UnitSelectionScreen>(root, new[] { "next_button:Button", "close_button:Button", "selected_items_scroll_rect:ScrollRect" });
            EngineLoop.RunFrames(2);

            Child(selection, "next_button").onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.True(box.IsOpenedOrOpening);
            // The expected text comes from Localisation, so the test does not depend on the
            // current language.
            Assert.Equal(Localisation.Get().GetString("POPUP_QUESTION_03"), box.transform.Find("message_text").GetComponent<Text>().text);
            // The test only checks that the mission is not running; it does not expect any other
            // particular state.
            Assert.NotEqual(CombatSceneController.MissionState.Running, CombatSceneController.Get().CurrentMissionState);
        }

        // B22, D18: the HUD gets one deploy button per chosen unit type, showing its CP cost; the cheapest soldier is reported.
        [Fact]
        public void DeployButtonsShowChosenUnitsAndTheCheapestSoldier()
        {
            Battle();
            var gameplay = Gameplay(ScreenTests.BuildRoot());
            var rifleman = new GameObject("rifleman");
            rifleman.SetActive(false);
            Set(rifleman.AddComponent<Soldier>(), "_SoldierData", GameData.Get().RiflemanDataHandler);
            EngineLoop.RunFrames(2);

            // One deploy button is built for each prefab in the list, here a single rifleman.
            gameplay.ResetSpawnButtons(new System.Collections.Generic.List<GameObject> { rifleman });
            var button = gameplay.transform.GetComponentInChildren<GameplayScreenSpawnButtonUIComponent>(true);
            Assert.Equal("3", button.transform.Find("cp_cost").GetComponent<Text>().text);
            Assert.Equal(3, gameplay.GetCheapestSpawnableSoldier());
            Assert.Equal(5, gameplay.GetNumAvailableSoldiers());
        }
    }
}
