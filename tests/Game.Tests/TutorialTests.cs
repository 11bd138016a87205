using Our;
using Our.UI;
using UnityEngine;
using Xunit;
using static Game.Tests.ScreenTests;

namespace Game.Tests
{
    public class TutorialTests : EngineTest
    {
        public override void Dispose()
        {
            base.Dispose();
            ClearGameData();
        }

        static T Action<T>(GameObject flow) where T : TutorialActionBase
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.SetParent(flow.transform, false);
            return go.AddComponent<T>();
        }

        // C67, A55, B28: the tutorial opens its overlay, stops cloud saving, runs its steps in order (a wait, then showing a hidden object) and ends at its End step.
        [Fact]
        public void TutorialRunsItsStepsInOrder()
        {
            var root = BuildMetaScene(0, out _);
            var overlay = AddScreen<TutorialScreen>(root, new string[0]);
            var hidden = new GameObject("arrow");
            hidden.SetActive(false);
            var flowObject = new GameObject("tutorial");
            flowObject.SetActive(false);
            Action<TutorialActionWait>(flowObject)._WaitSeconds = 1f;
            var show = Action<TutorialActionEnableComponent>(flowObject);
            Set(show, "_Operation", TutorialActionUIControllBase.Operation.Enable);
            Set(show, "_ComponentsToOperate", new System.Collections.Generic.List<MonoBehaviour>());
            Set(show, "_GameObjectsToOperate", new System.Collections.Generic.List<GameObject> { hidden });
            Action<TutorialActionEnd>(flowObject);
            flowObject.AddComponent<TutorialFlowController>();
            flowObject.SetActive(true);

            EngineLoop.RunFrames(3);
            Assert.True(TutorialFlowController.TutorialRunning);
            Assert.True(overlay.IsOpenedOrOpening);
            Assert.False((bool)Get(GameSaveController.Get(), "_WriteToCloudEnabled"));
            Assert.False(hidden.activeSelf);

            EngineLoop.RunFrames(90);
            Assert.True(hidden.activeSelf);
            Assert.False(TutorialFlowController.TutorialRunning);
            Assert.True((bool)Get(GameSaveController.Get(), "_WriteToCloudEnabled"));
            Assert.False(overlay.IsOpenedOrOpening);
        }
    }
}
