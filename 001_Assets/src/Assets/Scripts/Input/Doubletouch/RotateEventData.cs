/*
 * Event payload for rotate gestures: the current angle, the change per update, the start angle,
 * the change since start, and the frame time.
 */
using UnityEngine.EventSystems;

namespace Our {
    public class RotateEventData : BaseEventData {
        private const string TAG = "RotateEventData: ";

        public RotateEventData(EventSystem eventSystem)
            : base(eventSystem) {
        }

        public float _Angle;
        public float _DeltaAngle;
        public float _BeginAngle;
        public float _DeltaBeginAngle;
        public float _DeltaTime;
    }
}
