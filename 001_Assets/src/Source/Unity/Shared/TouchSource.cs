using UnityEngine;

namespace Our
{
    // Static class that provides information if used platfrom supports touches, and provides the touches
    // themselves.
    // Supporting methods:
    // Input.touchSupported
    // Input.GetTouch(xxx);
    // Touch.deltaPosition
    // Touch.deltaTime
    // Touch.fingerId
    // Touch.phase
    // Touch.position
    // Touch.tapCount
    public static class TouchSource
    {
        const string TAG = "TouchSource: ";

        /// <summary>
        /// Lazily created on first access and kept for the rest of the run.
        /// </summary>
        static BaseTouchSource _CurrentTouchSource;

        static public BaseTouchSource CurrentTouchSource
        {
            get
            {
                if (_CurrentTouchSource == null)
                {
                    SetupTouchSource();
                }
                return _CurrentTouchSource;
            }
        }

        /// <summary>
        /// Native touches are used when the platform supports them; otherwise the mouse stands in
        /// as a touch.
        /// </summary>
        private static void SetupTouchSource()
        {
            // Reached only if this is called with a source already set; the existing source is
            // kept.
            if (_CurrentTouchSource != null)
            {
                Debug.LogError(TAG + "Touch source was already configured!");
            }
            else if (Input.touchSupported)
            {
                _CurrentTouchSource = new NativeTouchSource();
            }
            else
            {
                _CurrentTouchSource = new MouseTouchSource();
            }
        }
    }
} // namespace
