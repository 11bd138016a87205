/*
 * Event payload for zoom gestures: the start-to-current distance ratio, its change per update, and
 * the frame time.
 */
using UnityEngine.EventSystems;

namespace Our {
    public class ZoomEventData : BaseEventData {
        private const string TAG = "ZoomEventData: ";

        public ZoomEventData(EventSystem eventSystem)
            : base(eventSystem) {
        }

        public float _Zoom;
        public float _ZoomDelta;
        public float _DeltaTime;
    }
}
