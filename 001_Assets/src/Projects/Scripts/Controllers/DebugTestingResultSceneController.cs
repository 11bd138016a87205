/*
 * Waits one second after Awake and then opens the result screen, acting as a static singleton that
 * other code reaches through Get.
 */
using System.Collections;

using UnityEngine;
using Our.UI;

using Our.UI;


namespace Our
{
    public class DebugTestingResultSceneController : MonoBehaviour
    {
        private const string TAG = "DebugTestingResultSceneController: ";

        private static DebugTestingResultSceneController _Instance;

        #region Member Variables
        [SerializeField]
        public ResultScreen.ResultData _DebugResultScreenData = new ResultScreen.ResultData();

        /// <summary>
        /// Delay in seconds before the result screen opens; it is not serialized, so it can only be
        /// changed here.
        /// </summary>
        private float _WaitTimeBeforeOpenResultScreen = 1.0f;
        #endregion

        public static DebugTestingResultSceneController Get()
        {
            return _Instance;
        }

        #region MonoBehaviour functions
        protected void Awake()
        {
            // Assign instance reference
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                // A duplicate returns here, so only the first instance ever schedules the screen;
                // the duplicate stays in the scene but does nothing.
                return;
            }

            StartCoroutine(ControlScene());
        }
        #endregion

        #region Private  methods
        private IEnumerator ControlScene()
        {
            // Real scene time, so the wait follows Time.timeScale.
            yield return new WaitForSeconds(_WaitTimeBeforeOpenResultScreen);

            ResultScreen.Get().OpenScreen();
        }
        #endregion
    }
}
