/*
 * Singleton screen for military base building actions that hides itself while a restrictive screen
 * is open. It reappears afterward only when some building is active.
 */
using UnityEngine;

namespace Our.UI
{
    /// <summary>
    /// Handle military base building actions screen
    /// </summary>
    public class MilitaryBaseBuildingActions : BaseUnityUIScreen
    {
        private const string TAG = "MilitaryBaseBuildingActions: ";

        #region Singleton
        private static MilitaryBaseBuildingActions _Instance;
        public static MilitaryBaseBuildingActions Get()
        {
            return _Instance;
        }
        #endregion

        #region UnityCallbacks
        protected override void Awake()
        {
            // The first instance to wake registers itself. Any later one logs an error and returns
            // before base.Awake, so it is never initialized as a screen.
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

        protected void Start()
        {
            RestrictiveScreensWatcher.Get()._OnStateChanged += HandleRestrictions;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RestrictiveScreensWatcher.Get()._OnStateChanged -= HandleRestrictions;
        }
        #endregion

        #region Internal
        private void HandleRestrictions(bool isRestrictiveScreenOpened)
        {
            if (isRestrictiveScreenOpened)
            {
                CloseScreen();
            }
            else
            {
                // On the restrictive screen closing, the screen reopens only if
                // MilitaryBaseBuildingBase still reports an active building.
                if (MilitaryBaseBuildingBase.CurrentlyActiveBuilding != null)
                {
                    OpenScreen();
                }
            }
        }
        #endregion
    }
}
