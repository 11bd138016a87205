using Our;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CoreTests : EngineTest
    {
        // A24: the pause counter blends time down to zero, holds while any pause is open,
        // and blends back to the speed the game had before the first pause.
        [Fact]
        public void GameControllerPauseCounterBlendsTimeScaleBack()
        {
            var go = new GameObject("GameController");
            var controller = go.AddComponent<GameController>();
            go.AddComponent<RealTime>();
            Time.timeScale = 0.5f;
            controller.SetGameSpeed(0.5f);
            EngineLoop.RunFrames(5);

            controller.SetPauseGame(true);
            controller.SetPauseGame(true);
            Assert.True(GameController.GamePaused);
            EngineLoop.RunFrames(120);
            Assert.True(Time.timeScale < 0.01f);

            controller.SetPauseGame(false);
            EngineLoop.RunFrames(60);
            Assert.True(GameController.GamePaused);
            Assert.True(Time.timeScale < 0.01f);

            controller.SetPauseGame(false);
            EngineLoop.RunFrames(120);
            Assert.False(GameController.GamePaused);
            Assert.InRange(Time.timeScale, 0.48f, 0.5f);
        }
    }
}
