/*
 * Keeps one shared screen instance reachable through a static getter and ties its visibility to
 * the restrictive-screen watcher. It closes while a restrictive screen is open and opens again
 * when none is. The watcher subscription made in Start is removed in OnDestroy, so the watcher
 * stops calling this screen once it is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    /// <summary>
    /// Screen for displaying lock screen button.
    /// It is open all the time and accessible with all buildings.
    /// </summary>
    public class MilitaryBaseActionButtonsScreen : BaseUnityUIScreen
    {
        #region Fields

        private const string TAG = "MilitaryBaseActionButtonsScreen: ";

        private static MilitaryBaseActionButtonsScreen _Instance = null;

        #endregion

        #region Methods

        public static MilitaryBaseActionButtonsScreen Get()
        {
            return _Instance;
        }

        #endregion

        #region ScreenComponentBase Implementation

        protected override void Awake()
        {
            // The first instance to wake becomes the shared one. A later instance logs an error
            // and returns before base.Awake, so its base setup never runs.
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }

            base.Awake();
        }

        #endregion

        protected void Start()
        {
            RestrictiveScreensWatcher.Get()._OnStateChanged += HandleRestrictions;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RestrictiveScreensWatcher.Get()._OnStateChanged -= HandleRestrictions;
        }

        protected void HandleRestrictions(bool isRestrictiveScreenOpened)
        {
            // The watcher passes true while a restrictive screen is open.
            if (isRestrictiveScreenOpened)
            {
                CloseScreen();
            }
            else
            {
                OpenScreen();
            }
        }
    }
}
