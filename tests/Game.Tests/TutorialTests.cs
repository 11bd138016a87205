/*
 * These tests build each tutorial by hand and then check what it does. A flow object starts
 * switched off, gets its steps as child objects in run order, and gets a TutorialFlowController
 * last. It is switched on only after all of that is attached. Frames are then advanced through
 * EngineLoop, and the tests check the overlay screen, the save controller's private cloud flag,
 * spawned objects, button hints and UI text. Set and Get from ScreenTests read and write private
 * fields by reflection.
 */
using Our;
using Our.UI;
using UnityEngine;
using Xunit;
using static Game.Tests.ScreenTests;

namespace Game.Tests
{
    public class TutorialTests : EngineTest
    {
        /// <summary>
        /// Each step goes on its own child object named after the step type, parented with
        /// worldPositionStays false. The tests call this helper in the order the steps should run.
        /// </summary>
        static T Action<T>(GameObject flow) where T : TutorialActionBase
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.SetParent(flow.transform, false);
            return go.AddComponent<T>();
        }

        // C67, A55, B28: the tutorial opens its overlay, stops cloud saving, runs its steps in order (a wait, then showing a hidden object) and ends at its End step; switched off midway, it lets cloud saving go on.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TutorialRunsItsStepsInOrder(bool stoppedMidway)
        {
            var root = BuildMetaScene(0, out _);
            var overlay = AddScreen<TutorialScreen>(root, new string[0]);
            var hidden = new GameObject("arrow");
            hidden.SetActive(false);
            var flowObject = new GameObject("tutorial");
            // The flow stays inactive until every step and the controller are attached, so nothing
            // on it starts early.
            flowObject.SetActive(false);
            Action<TutorialActionWait>(flowObject)._WaitSeconds = 1f;
            var show = Action<TutorialActionEnableComponent>(flowObject);
            Set(show, "_Operation", TutorialActionUIControllBase.Operation.Enable);
            // An empty component list, so the hidden object is the step's only target.
            Set(show, "_ComponentsToOperate", new System.Collections.Generic.List<MonoBehaviour>());
            Set(show, "_GameObjectsToOperate", new System.Collections.Generic.List<GameObject> { hidden });
            Action<TutorialActionEnd>(flowObject);
            flowObject.AddComponent<TutorialFlowController>();
            flowObject.SetActive(true);

            // Three frames in, the one-second wait is still pending. The overlay is open and cloud
            // writes are off, but the arrow is still hidden.
            EngineLoop.RunFrames(3);
            Assert.True(TutorialFlowController.TutorialRunning);
            Assert.True(overlay.IsOpenedOrOpening);
            Assert.False((bool)Get(GameSaveController.Get(), "_WriteToCloudEnabled"));
            Assert.False(hidden.activeSelf);
            if (stoppedMidway)
            {
                // Switched off midway (a scene change), the tutorial lets cloud saving go on.
                flowObject.SetActive(false);
                // Switching the flow object off before its End step is enough to turn cloud writes
                // back on.
                Assert.True((bool)Get(GameSaveController.Get(), "_WriteToCloudEnabled"));
                return;
            }

            // Enough frames for the wait to finish, the arrow to be enabled and the End step to
            // close the flow and overlay.
            EngineLoop.RunFrames(90);
            Assert.True(hidden.activeSelf);
            Assert.False(TutorialFlowController.TutorialRunning);
            Assert.True((bool)Get(GameSaveController.Get(), "_WriteToCloudEnabled"));
            Assert.False(overlay.IsOpenedOrOpening);
        }
    
        // D51: tutorial steps pause the game and spawn the hint prefab at its marker; the hint text then flows in word by word.
        [Fact]
        public void TutorialStepsPauseSpawnAndRevealText()
        {
            AddScreen<TutorialScreen>(BuildMetaScene(0, out _), new string[0]);
            // The pause step is checked through GameController.GamePaused, so a controller and
            // RealTime are in the scene.
            Create<GameController>();
            Create<RealTime>();
            var marker = new GameObject("spawn_marker");
            marker.transform.position = new Vector3(3, 0, 2);
            var prefab = new GameObject("arrow_prefab");
            var flowObject = new GameObject("tutorial");
            flowObject.SetActive(false);
            Action<TutorialActionPauseGame>(flowObject);
            var spawn = Action<TutorialActionSpawnPrefab>(flowObject);
            Set(spawn, "_PrefabType", TutorialActionSpawnPrefab.SpawnPrefabType.Other);
            Set(spawn, "_PrefabToSpawn", prefab);
            Set(spawn, "_SpawnPosition", marker);
            Set(spawn, "_CustomObjectName", "hint_arrow");
            // A 100-second wait keeps the flow running past the checked frames, so the pause and
            // the spawned arrow are still there to assert on.
            Action<TutorialActionWait>(flowObject)._WaitSeconds = 100f;
            flowObject.AddComponent<TutorialFlowController>();
            flowObject.SetActive(true);
            EngineLoop.RunFrames(5);
            Assert.True(GameController.GamePaused);
            // The spawned copy takes the custom name and the marker's world position, (3, 0, 2).
            Assert.Equal(new Vector3(3, 0, 2), GameObject.Find("hint_arrow").transform.position);

            var hint = new GameObject("hint_text", typeof(RectTransform), typeof(UnityEngine.UI.Text));
            hint.SetActive(false);
            hint.GetComponent<UnityEngine.UI.Text>().text = "Tap the soldier to deploy";
            var flow = hint.AddComponent<TextFlowTutorialTransition>();
            // A linear 0-to-1 curve paces the word-by-word reveal.
            Set(flow, "_MoveFunction", AnimationCurve.Linear(0, 0, 1, 1));
            hint.SetActive(true);
            EngineLoop.RunFrames(6);
            string partial = hint.GetComponent<UnityEngine.UI.Text>().text;
            Assert.StartsWith("Tap ", partial);
            // The finished text ends with a space after its last word, so comparing against that
            // string shows the reveal is still partial.
            Assert.NotEqual("Tap the soldier to deploy ", partial);
            EngineLoop.RunFrames(30);
            Assert.Equal("Tap the soldier to deploy ", hint.GetComponent<UnityEngine.UI.Text>().text);
        }
    
        // D50: the step waits for a tap on the highlighted button, marking it with the hint; taps on other buttons are refused.
        [Fact]
        public void WaitForClickAcceptsOnlyTheHighlightedButton()
        {
            AddScreen<TutorialScreen>(BuildMetaScene(0, out _), new string[0]);
            Transform canvas = GestureTests.InputScene();
            var deploy = GestureTests.UIObject<TutorialImportantButtonUIComponent>(canvas, new Vector2(100, 100), new Vector2(80, 80));
            deploy.ID = "deploy";
            var shop = GestureTests.UIObject<UnityEngine.UI.Button>(canvas, new Vector2(400, 100), new Vector2(80, 80));
            int shopClicks = 0;
            shop.onClick.AddListener(() => shopClicks++);
            var flowObject = new GameObject("tutorial");
            flowObject.SetActive(false);
            var wait = Action<TutorialActionWaitForClickOnButton>(flowObject);
            wait._TutorialButtonID = "deploy";
            // Hint clones are placed under the target button, and Unity names them "hint(Clone)".
            Set(wait, "_GUIIndicatorPrefab", new GameObject("hint", typeof(RectTransform)));
            Action<TutorialActionWait>(flowObject)._WaitSeconds = 100f;
            flowObject.AddComponent<TutorialFlowController>();
            flowObject.SetActive(true);
            EngineLoop.RunFrames(3);
            Assert.NotNull(deploy.transform.Find("hint(Clone)"));

            // A tap on the shop button's spot is refused: its listener never fires and the hint
            // stays on the deploy button.
            Input.Click(new Vector2(400, 100));
            EngineLoop.RunFrames(3);
            Assert.Equal(0, shopClicks);
            Assert.NotNull(deploy.transform.Find("hint(Clone)"));

            Input.Click(new Vector2(100, 100));
            EngineLoop.RunFrames(20);
            // Once the deploy button is tapped, the step reports Succeeded and removes its hint
            // clone.
            Assert.Equal(TutorialActionBase.ActionState.Succeeded, wait.CurrentState);
            Assert.Null(deploy.transform.Find("hint(Clone)"));
        }
    }
}
