/*
 * Turns the three mouse buttons into touches, using each button index as the finger id.
 * UpdateTouches rebuilds the touch list at most once per frame. It keeps per-button state in
 * _Touches for movement deltas and packs only the active buttons into _TouchesOut, which
 * TouchCount and GetTouchImpl read.
 */
using UnityEngine;

namespace Our
{
    public class MouseTouchSource : BaseTouchSource
    {
        private const string TAG = "MouseTouchSource: ";

        public override int TouchCount
        {
            get {
                UpdateTouches();
                return _TouchCount;
            }
        }

        private int _TouchCount;

        /// <summary>
        /// _TouchesOut is indexed by touch number, not by button. Example: with only the right
        /// button held, TouchCount is 1 and _TouchesOut[0] has finger id 1.
        /// </summary>
        private OurTouch[] _Touches = new OurTouch[3];
        private OurTouch[] _TouchesOut = new OurTouch[3];
        private int _LastFrameCount = -1;

        public static OurTouch UpdateTouchFromMouseState(int mouseButton, OurTouch touch, out bool isTouch)
        {
            // The press check comes first, so on the frame a button goes down the touch reports
            // Began with zero delta rather than Moved.
            if (Input.GetMouseButtonDown(mouseButton))
            {
                touch._DeltaPosition = Vector2.zero;
                touch._Phase = TouchPhase.Began;
                isTouch = true;
            }
            else if (Input.GetMouseButton(mouseButton))
            {
                touch._DeltaPosition = (Vector2)Input.mousePosition - touch._Position;
                if (Mathf.Approximately(touch._DeltaPosition.sqrMagnitude, 0f))
                {
                    touch._Phase = TouchPhase.Stationary;
                }
                else
                {
                    touch._Phase = TouchPhase.Moved;
                }
                isTouch = true;
            }
            else if (Input.GetMouseButtonUp(mouseButton))
            {
                touch._DeltaPosition = (Vector2)Input.mousePosition - touch._Position;
                touch._Phase = TouchPhase.Ended;
                isTouch = true;
            }
            else
            {
                // An idle button returns touch unchanged with isTouch false, and the caller then
                // discards the result.
                isTouch = false;
            }

            if (isTouch)
            {
                touch._DeltaTime = Time.unscaledDeltaTime;
                touch._FingerId = mouseButton;
                touch._Position = Input.mousePosition;
                touch._TapCount = 1;
            }
            return touch;
        }
		
		protected override OurTouch GetTouchImpl(int index)
		{
			UpdateTouches();
			return _TouchesOut[index];
		}




        protected void UpdateTouches()
        {
            // Keyed on Time.frameCount, so repeated TouchCount and GetTouch calls in one frame see
            // the same list. Without this, deltas would be recomputed against the already-updated
            // position.
            if (_LastFrameCount != Time.frameCount)
            {
                _TouchCount = 0;
                for (int i = 0; i < _Touches.Length; i++)
                {
                    bool isTouch;
                    OurTouch upd = UpdateTouchFromMouseState(i, _Touches[i], out isTouch);
                    if (isTouch)
                    {
                        _Touches[i] = upd;
                        _TouchesOut[_TouchCount++] = upd;
                    }
                }
                _LastFrameCount = Time.frameCount;
            }
        }
    }
}
