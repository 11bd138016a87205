/*
 * Button that tells a pressure touch apart from an ordinary click. Pressure begin and end
 * callbacks drive a small state machine. SetPressureState raises the begin event on entering the
 * pressed state and the end event on leaving it. A click that arrives while the state is not None
 * is consumed: it resets the state and may raise the pressure click event, and the normal click
 * does not run. Pointer down clears the state first, so each new press starts from None.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Our.UI
{
    /// <summary>
    /// Our pressure button.
    /// # Is pressure touch action?
    ///   See SetPressureState
    /// </summary>
    public class PressureButton : ButtonWithExposedState, IBeginPressureTouchHandler, IEndPressureTouchHandler
    {
        private const string TAG = "PressureButton: ";
        [System.Serializable]
        public class ButtonEvent : UnityEvent { }

        /// <summary>
        /// The state of button
        /// </summary>
        private enum PressureState
        {
            None,
            IsPressurePressed,
            EndedPressurePress,
            CancelledPressurePress,
        }

        /// <summary>
        /// NonSerialized, so listeners on these events can only be added from code, not from the
        /// inspector.
        /// </summary>
        [System.NonSerialized] public ButtonEvent _OnBeginPressureTouch = new ButtonEvent();
        [System.NonSerialized] public ButtonEvent _OnEndPressureTouch = new ButtonEvent();
        [System.NonSerialized] public ButtonEvent _OnPressureClick = new ButtonEvent();
        /// <summary>
        /// Interpreted state of button (while pressing on the pressure touch button)
        /// </summary>
        private PressureState _PressureState;
        private PressureState CurrentPressureState { get { return _PressureState; } }

        public override void OnPointerClick(PointerEventData eventData)
        {
            // We were simulating pressure touch
            if(CurrentPressureState != PressureState.None)
            {
                // If the state is not None but the event is not a left-button one, the click is
                // dropped and neither the base click nor the pressure click runs.
                if (IsInterestedEvent(eventData))
                {
                    // Example: a begin pressure touch sets IsPressurePressed and raises the begin
                    // event, pointer up moves to EndedPressurePress and raises the end event, then
                    // this click reads true, resets to None without another event, and raises the
                    // pressure click.
                    bool raisePressureClickEvent = (CurrentPressureState == PressureState.IsPressurePressed ||
                        CurrentPressureState == PressureState.EndedPressurePress);
                    // Reset pressure state
                    SetPressureState(PressureState.None);

                    if (raisePressureClickEvent && CanSendEvents())
                    {
                        _OnPressureClick.Invoke();
                    }
                }
            }
            else
            {
                base.OnPointerClick(eventData);
            }
        }

        public override void OnSubmit(BaseEventData eventData)
        {
            base.OnSubmit(eventData);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            // The base handler runs first, then any state left from an earlier touch is cleared;
            // clearing from IsPressurePressed raises the end event.
            base.OnPointerDown(eventData);

            if (IsInterestedEvent(eventData))
            {
                // Clear the pressure state first
                SetPressureState(PressureState.None);
            }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);

            // Lifting the finger while still pressed ends the pressure press, so the click that
            // follows is treated as a pressure click.
            if (IsInterestedEvent(eventData) &&
                CurrentPressureState == PressureState.IsPressurePressed)
            {
                SetPressureState(PressureState.EndedPressurePress);
            }
        }

        #region IBeginPressureTouchHandler

        public void OnBeginPressureTouch(PointerEventData eventData)
        {
            // Only a touch starting from None begins a pressure press, and only while the button
            // is active and interactable, so repeated begin events during one press are ignored.
            if (IsInterestedEvent(eventData) && CanSendEvents() && CurrentPressureState == PressureState.None)
            {
                SetPressureState(PressureState.IsPressurePressed);
            }
        }

        #endregion

        #region IEndPressureTouchHandler

        public void OnEndPressureTouch(PointerEventData eventData)
        {
            if (IsInterestedEvent(eventData) && CurrentPressureState == PressureState.IsPressurePressed)
            {
                SetPressureState(PressureState.EndedPressurePress);
            }
        }

        #endregion

        /// <summary>
        /// Switches the pressure state. Leaving the "Pressure is pressed" state raises the end pressure touch event,
        /// entering it raises the begin pressure touch event.
        /// </summary>
        /// <param name="pressureState">Pressure state.</param>
        private void SetPressureState(PressureState pressureState)
        {
            // Setting the current state again is a no-op, so neither event fires twice for one
            // transition.
            if (CurrentPressureState != pressureState)
            {
                PressureState oldState = CurrentPressureState;

                _PressureState = pressureState;

                // Old and new states always differ here, so one call raises at most one of the two
                // events.
                if (oldState == PressureState.IsPressurePressed)
                {
                    _OnEndPressureTouch.Invoke();
                }
                else if(CurrentPressureState == PressureState.IsPressurePressed)
                {
                    _OnBeginPressureTouch.Invoke();
                }
            }
        }

        protected bool IsInterestedEvent(PointerEventData eventData)
        {
            // Only left-button pointer events count for pressure handling.
            return eventData.button == PointerEventData.InputButton.Left;
        }

        protected bool CanSendEvents()
        {
            // A button that is inactive or not interactable raises no pressure click and cannot
            // enter the pressed state.
            return IsActive () && IsInteractable ();
        }
    }
}
