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
    }
}
