using System;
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
            // The speed the pause must restore: timeScale and the controller's game speed are both
            // 0.5 before any pause opens.
            Time.timeScale = 0.5f;
            controller.SetGameSpeed(0.5f);
            // A few frames let the controller take up 0.5 before the first pause.
            EngineLoop.RunFrames(5);

            controller.SetPauseGame(true);
            // Two pauses are open, so two closes are needed before time resumes.
            controller.SetPauseGame(true);
            Assert.True(GameController.GamePaused);
            EngineLoop.RunFrames(120);
            Assert.True(Time.timeScale < 0.01f);

            // Closing one of two pauses keeps the game paused and time held near zero.
            controller.SetPauseGame(false);
            EngineLoop.RunFrames(60);
            Assert.True(GameController.GamePaused);
            Assert.True(Time.timeScale < 0.01f);

            controller.SetPauseGame(false);
            EngineLoop.RunFrames(120);
            Assert.False(GameController.GamePaused);
            // The blend approaches 0.5 from below, so a small range is accepted.
            Assert.InRange(Time.timeScale, 0.48f, 0.5f);
        }

        class TimedAction : Action
        {
            public int Updates;
            public TimedAction(MonoBehaviour creator, bool unique) : base(creator)
            {
                _AutoActivate = true;
                _Unique = unique;
            }

            public override void Update()
            {
                // The action finishes itself on its third update.
                if (++Updates == 3) Finish(this);
            }
        }

        // A12: a received action activates and updates each frame until it finishes itself;
        // a unique action finishes the active ones of its type; postponed ones arrive next frame.
        [Fact]
        public void ActionCentralRunsAndFinishesActions()
        {
            var central = Create<ActionCentral>();
            var first = new TimedAction(central, false);
            central.DoAction(first);
            Assert.True(first.Active);
            Assert.Same(first, central.GetActiveAction<TimedAction>());

            var unique = new TimedAction(central, true);
            central.DoAction(unique);
            Assert.True(first.Finished);

            var later = new TimedAction(central, false);
            central.DoActionLater(later);
            Assert.True(later.Inactive);
            // A postponed action stays inactive until the next frame.
            EngineLoop.Step();
            Assert.True(later.Active);
            // Two more frames bring both the unique and the postponed action to their third
            // update, so no action of the type stays active.
            EngineLoop.RunFrames(2);
            Assert.True(unique.Finished);
            Assert.True(later.Finished);
            Assert.Null(central.GetActiveAction<TimedAction>());
        }
    }
}
