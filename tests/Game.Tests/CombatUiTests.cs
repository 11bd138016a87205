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
            var go = new GameObject(typeof(T).Name, typeof(RectTransform));
            foreach (var id in ids) new GameObject(id.Item1, id.Item2).transform.SetParent(go.transform, false);
            if (parent != null) go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        static Button Child(Component widget, string name)
        {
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

            Child(retreat, "retreat_button").onClick.Invoke();
            Assert.True(Child(retreat, "confirm_button").gameObject.activeSelf);
            Assert.Null(CombatSceneController.Get().CurrentEndGameResult);

            Child(retreat, "confirm_button").onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.Equal(EndGameResult.EndGameState.PlayerLost, CombatSceneController.Get().CurrentEndGameResult.EndState);
            Assert.Equal(CombatSceneController.MissionState.Finished, CombatSceneController.Get().CurrentMissionState);
            Assert.False(Child(retreat, "confirm_button").interactable);
        }
    
        // The mission starts as the camera's flythrough ends (no selection screens).
        static void StartMission(MissionConfiguration mission)
        {
            // The battle's save controller never woke: it gets the save timer its Awake makes.
            Set(GameSaveController.Get(), "_SaveTimer", System.Activator.CreateInstance(typeof(GameSaveController).GetNestedType("SaveTimer", System.Reflection.BindingFlags.NonPublic), new object[] { null }));
            typeof(MissionController).GetProperty("CurrentMissionData").SetValue(MissionController.Get(), mission);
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
            Assert.True(timer.transform.Find("progress_indicator_image").GetComponent<Image>().fillAmount > 0.99f);
            Assert.True(timer.transform.Find("third_star_animator").GetComponent<Animator>().GetBool("display_star"));

            EngineLoop.Step(31f);
            Assert.Equal(1f - 31f / 70f, timer.transform.Find("progress_indicator_image").GetComponent<Image>().fillAmount, 2);
            Assert.True(timer.transform.Find("third_star_animator").GetComponent<Animator>().GetBool("lose_star"));
            Assert.False(timer.transform.Find("second_star_animator").GetComponent<Animator>().GetBool("lose_star"));
        }

        // D19: an objective's world health bar follows its health, drawn on the HUD screen.
        [Fact]
        public void ObjectiveHealthBarFollowsItsHealth()
        {
            Battle();
            typeof(MissionController).GetProperty("CurrentMissionData").SetValue(MissionController.Get(), new MissionConfiguration());
            var hud = ScreenTests.AddScreen<HUDScreen>(ScreenTests.BuildRoot(), new string[0]);
            EngineLoop.RunFrames(1);
            hud.OpenScreen();
            new GameObject("camera", typeof(Camera)).tag = "MainCamera";
            var bar = Widget<ProgressBarHUDComponent>(null, ("progress_image", typeof(Image)));
            var objectiveObject = new GameObject("gate");
            objectiveObject.SetActive(false);
            var objective = objectiveObject.AddComponent<DestructableObjective>();
            var anchor = new GameObject("health_anchor");
            anchor.transform.SetParent(objectiveObject.transform, false);
            Set(anchor.AddComponent<HUDWorldSpaceAnchor>(), "_UIPrefab", bar.gameObject);
            anchor.AddComponent<HUDObjectiveHealth>();
            objectiveObject.SetActive(true);
            EngineLoop.RunFrames(2);
            var shown = anchor.GetComponent<HUDWorldSpaceAnchor>().UIPrefabInstance;
            Assert.Same(HUDScreen.Get().transform, shown.transform.parent.parent);

            objective.TakeDamage(30f);
            EngineLoop.RunFrames(1);
            Assert.Equal(0.7f, shown.transform.Find("progress_image").GetComponent<Image>().fillAmount, 3);
        }

        // C15: Next with no soldier type chosen is refused with a warning; the mission does not start.
        [Fact]
        public void UnitSelectionWithoutSoldiersIsRefused()
        {
            Battle();
            var root = ScreenTests.BuildRoot();
            var box = ScreenTests.AddScreen<MessageBoxScreen>(root, new[] { "confirm_button:Button", "cancel_button:Button", "message_text:Text", "message_icon_image:Image" });
            var selection = ScreenTests.AddScreen<UnitSelectionScreen>(root, new[] { "next_button:Button", "close_button:Button", "selected_items_scroll_rect:ScrollRect" });
            EngineLoop.RunFrames(2);

            Child(selection, "next_button").onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.True(box.IsOpenedOrOpening);
            Assert.Equal("POPUP_QUESTION_03", box.transform.Find("message_text").GetComponent<Text>().text);
            Assert.NotEqual(CombatSceneController.MissionState.Running, CombatSceneController.Get().CurrentMissionState);
        }

        // B22, D18: the HUD gets one deploy button per chosen unit type, showing its CP cost; the cheapest soldier is reported.
        [Fact]
        public void DeployButtonsShowChosenUnitsAndTheCheapestSoldier()
        {
            Battle();
            var gameplay = ScreenTests.AddScreen<GameplayScreen>(ScreenTests.BuildRoot(), new string[0]);
            var templateObject = new GameObject("spawn_button", typeof(RectTransform), typeof(Image));
            new GameObject("cp_cost", typeof(Text)).transform.SetParent(templateObject.transform, false);
            var template = templateObject.AddComponent<GameplayScreenSpawnButtonUIComponent>();
            Set(template, "_CPCostText", template.transform.Find("cp_cost").GetComponent<Text>());
            Set(gameplay, "_SpawnButtonTemplatePrefab", template.gameObject);
            var rifleman = new GameObject("rifleman");
            rifleman.SetActive(false);
            Set(rifleman.AddComponent<Soldier>(), "_SoldierData", GameData.Get().RiflemanDataHandler);
            EngineLoop.RunFrames(2);

            gameplay.ResetSpawnButtons(new System.Collections.Generic.List<GameObject> { rifleman });
            var button = gameplay.transform.GetComponentInChildren<GameplayScreenSpawnButtonUIComponent>(true);
            Assert.Equal("3", button.transform.Find("cp_cost").GetComponent<Text>().text);
            Assert.Equal(3, gameplay.GetCheapestSpawnableSoldier());
            Assert.Equal(5, gameplay.GetNumAvailableSoldiers());
        }
    }
}
