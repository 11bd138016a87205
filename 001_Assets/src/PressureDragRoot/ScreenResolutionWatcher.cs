/*
 * Singleton behaviour that invokes the registered callback whenever the screen's pixel width or
 * height differs from the last values seen, and polls in Update only while a callback is set.
 */
using UnityEngine;

namespace Our
{
    /// <summary>
    ///  Everyone should use callback instead of updating the values each screen update.
    /// </summary>
    public class ScreenResolutionWatcher : MonoBehaviour
    {
        public delegate void OnScreenResolutionChangedDelegate();

        private const string TAG = "ScreenResolutionWatcher: ";
        private static ScreenResolutionWatcher _Instance;

        /// <summary>
        /// int.MinValue matches no real screen size, so the first enabled Update always fires the
        /// callback.
        /// </summary>
        private int _LastScreenWidth = int.MinValue;
        private int _LastScreenHeight = int.MinValue;
        private OnScreenResolutionChangedDelegate _OnScreenResolutionChanged;

        public OnScreenResolutionChangedDelegate OnScreenResolutionChanged
        {
            get { return _OnScreenResolutionChanged; }
            // Using += or -= on this property goes through the setter, so adding the first handler
            // starts polling and removing the last one stops it.
            set
            {
                _OnScreenResolutionChanged = value;
                enabled = OnScreenResolutionChanged != null;
            }
        }

        public static ScreenResolutionWatcher Get()
        {
            // Returns null until some instance's Awake has run.
            return _Instance;
        }

        protected void Awake()
        {
            if (_Instance == null) { _Instance = this; }
            else
            {
                // A second instance logs and returns early, leaving its own enabled state
                // untouched, and Get keeps returning the first instance.
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }

            // Should update only when values are set
            enabled = OnScreenResolutionChanged != null;
        }

        protected void Update()
        {
            if (Screen.width != _LastScreenWidth || Screen.height != _LastScreenHeight)
            {
                if (_OnScreenResolutionChanged != null)
                {
                    _OnScreenResolutionChanged.Invoke();
                }

                _LastScreenWidth = Screen.width;
                _LastScreenHeight = Screen.height;
            }
        }
    }
}
