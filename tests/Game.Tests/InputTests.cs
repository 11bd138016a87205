/*
 * Sends UI events straight to components through ExecuteEvents, with no input module or raycast
 * involved, and checks which listeners fire. A tap on the ground collider reaches its click
 * listener, and a pressure button's down, begin-pressure, up and click sequence is compared with
 * the same sequence without the pressure event. Each event gets a fresh left-button pointer.
 */
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    public class InputTests : EngineTest
    {
        /// <summary>
        /// A new pointer per call, so nothing one event sets on the pointer carries into the next.
        /// </summary>
        static PointerEventData Pointer()
        {
            return new PointerEventData(null) { button = PointerEventData.InputButton.Left };
        }

        // B59: a tap on the empty ground reaches the listener through the event system.
        [Fact]
        public void TapOnEmptyGroundNotifiesListener()
        {
            var ground = Create<GroundUICollider>();
            int taps = 0;
            ground._OnGroundColliderClicked += () => taps++;
            Assert.Same(ground, GroundUICollider.Get());
            // Execute returns true only if the object has a click handler; the tap count then
            // shows the listener actually ran.
            Assert.True(ExecuteEvents.Execute(ground.gameObject, Pointer(), ExecuteEvents.pointerClickHandler));
            Assert.Equal(1, taps);
        }

        // D47: a pressure touch on a button raises begin/end and turns the click into a pressure click.
        [Fact]
        public void PressureTouchTurnsClickIntoPressureClick()
        {
            var button = Create<PressureButton>();
            // One step lets the button start up before any listener is attached.
            EngineLoop.Step();
            int begins = 0, ends = 0, pressureClicks = 0, clicks = 0;
            button._OnBeginPressureTouch.AddListener(() => begins++);
            button._OnEndPressureTouch.AddListener(() => ends++);
            button._OnPressureClick.AddListener(() => pressureClicks++);
            button.onClick.AddListener(() => clicks++);

            ExecuteEvents.Execute(button.gameObject, Pointer(), ExecuteEvents.pointerDownHandler);
            // Sent between down and up, this marks the press as a pressure touch: the up ends it
            // and the click is reported as a pressure click instead of onClick.
            ExecuteEvents.Execute(button.gameObject, Pointer(), PressureTouchEvents.beginPressureTouchHandler);
            ExecuteEvents.Execute(button.gameObject, Pointer(), ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(button.gameObject, Pointer(), ExecuteEvents.pointerClickHandler);
            Assert.Equal((1, 1, 1, 0), (begins, ends, pressureClicks, clicks));

            // Without the begin-pressure event the same down, up, click gives a plain click, and
            // the pressure count stays at 1.
            ExecuteEvents.Execute(button.gameObject, Pointer(), ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(button.gameObject, Pointer(), ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(button.gameObject, Pointer(), ExecuteEvents.pointerClickHandler);
            Assert.Equal((1, 1), (pressureClicks, clicks));
        }
    }
}
