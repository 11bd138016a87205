/*
 * Keeps one HUD screen instance reachable through Get(); Awake registers the first instance and
 * only logs an error for any later one, which leaves the first registered.
 */
using UnityEngine;
using Our.UI;

namespace Our.UI
{
    public class HUDScreen : BaseUnityUIScreen
    {
        private const string TAG = "HUDScreen: ";

        #region static
        private static HUDScreen _Instance;
        public static HUDScreen Get()
        {
            return _Instance;
        }
        #endregion

        #region Activity

        protected override void Awake()
        {
            base.Awake();

            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError( "HUDScreen: Instance already exists on GameObject: " + transform.gameObject.name );
                return;
            }
        }

        #endregion
    }
}
