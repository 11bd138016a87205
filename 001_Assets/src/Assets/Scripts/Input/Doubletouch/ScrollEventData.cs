/*
 * Event payload for scroll gestures: the total offset since start, the change per update, and the
 * frame time.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our {
    public class ScrollEventData : BaseEventData {
        private const string TAG = "ScrollEventData: ";

        public ScrollEventData(EventSystem eventSystem)
            : base(eventSystem) {
        }

        public Vector2 _Scroll;
        public Vector2 _ScrollDelta;
        public float _DeltaTime;
    }
}
