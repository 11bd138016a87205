/*
 * Adds two custom EventSystem events, begin and end pressure touch, with handler interfaces for
 * components to implement and static EventFunction delegates to pass to ExecuteEvents when raising
 * them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// Analog to UIGestureRecognizer. Extends the event dispatcher with pressure stuff.
// Good thread on forums - http://forum.unity3d.com/threads/how-customise-eventtriggers-event-dispatch.275387/


namespace Our
{
#region IPressureTouch

    /// <summary>
    /// Deriving from IEventSystemHandler lets ExecuteEvents find components that implement this
    /// interface.
    /// </summary>
    public interface IBeginPressureTouchHandler : IEventSystemHandler
    {
        void OnBeginPressureTouch(PointerEventData eventData);
    }

    public interface IEndPressureTouchHandler : IEventSystemHandler
    {
        void OnEndPressureTouch(PointerEventData eventData);
    }

    public static class PressureTouchEvents
    {
        /// <summary>
        /// Each delegate is created once and cached, so raising the event does not allocate a new
        /// one.
        /// </summary>
        private static readonly ExecuteEvents.EventFunction<IBeginPressureTouchHandler> s_PressureTouchBeginHandler = Execute;

        public static ExecuteEvents.EventFunction<IBeginPressureTouchHandler> beginPressureTouchHandler
        {
            get { return s_PressureTouchBeginHandler; }
        }

        private static void Execute(IBeginPressureTouchHandler handler, BaseEventData eventData)
        {
            // ValidateEventData casts the generic event data to PointerEventData and throws when
            // it is of another type.
            handler.OnBeginPressureTouch(ExecuteEvents.ValidateEventData<PointerEventData>(eventData));
        }

        private static readonly ExecuteEvents.EventFunction<IEndPressureTouchHandler> s_PressureTouchEndHandler = Execute;

        public static ExecuteEvents.EventFunction<IEndPressureTouchHandler> endPressureTouchHandler
        {
            get { return s_PressureTouchEndHandler; }
        }

        /// <summary>
        /// The overload is chosen by the delegate type of s_PressureTouchEndHandler above.
        /// </summary>
        private static void Execute(IEndPressureTouchHandler handler, BaseEventData eventData)
        {
            handler.OnEndPressureTouch(ExecuteEvents.ValidateEventData<PointerEventData>(eventData));
        }
    }


#endregion // IPressureTouch
}
