/*
 * A mutable struct holding the six fields of a Unity Touch, so touch sources can report touches
 * they build field by field; the constructor copies them from a real Touch.
 */
using UnityEngine;

namespace Our
{
    public struct OurTouch
    {
        const string TAG = "OurTouch: ";

        public Vector2    _DeltaPosition;
        public float      _DeltaTime;
        public int        _FingerId;
        public TouchPhase _Phase;
        public Vector2    _Position;
        public int        _TapCount;
        
        public OurTouch(Touch unityTouch)
        {
            _DeltaPosition = unityTouch.deltaPosition;
            _DeltaTime = unityTouch.deltaTime;
            _FingerId = unityTouch.fingerId;
            _Phase = unityTouch.phase;
            _Position = unityTouch.position;
            _TapCount = unityTouch.tapCount;
        }
    }
}
