/*
 * Shows a world-space upgrade bar and countdown for the building in this object's parents. On
 * Start it finds the bar, the time text and the visual root by ID on the HUDWorldSpaceAnchor, then
 * subscribes to the building's upgrade started and finished events. Those events show or hide the
 * root and turn per-frame Update on or off. While enabled, Update recomputes the fill from the
 * building's remaining and total upgrade seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{ 
    [RequireComponent(typeof(HUDWorldSpaceAnchor))]
    public class HUDBuildingUpgradeProgressBar : MonoBehaviour
    {
        private const string TAG = "HUDBuildingUpgradeProgressBar: ";

        protected const string _ProgressBarComponentID = "bar";
        protected const string _RemainingTimeTextComponentID = "time_remaining";
        protected const string _BarVisualRootID = "hud_root";

        private ProgressBarHUDComponent _CachedProgressBar;
        private Text _CachedRemainingTimeText;
        private Transform _CachedBarVisualRoot;

        private MilitaryBaseBuildingBase _CachedBuilding;
        private bool _Initialized = false;

        private void Start()
        {
            InitComponents();
            if (_CachedBuilding.BaseBuildingData.IsUpgrading)
            {
                EnableBar();
            }
            else
            {
                DisableBar();
            }
        }

        private void Update()
        {
            float remainingSeconds = _CachedBuilding.BaseBuildingData.RemainingSecondsToUpgrade;
            float totalSeconds = _CachedBuilding.BaseBuildingData.TimeToUpgradeToNextLevel;
            // Elapsed time drives the fill, so this bar fills up as the upgrade runs. With 100
            // seconds in total and 25 remaining, elapsed is 75 and the fill is 0.75.
            float elapsedSeconds = totalSeconds - remainingSeconds;

            _CachedProgressBar.SetRelativeProgress(Mathf.Clamp01(elapsedSeconds / totalSeconds));
            // The remaining time is truncated to whole seconds before formatting.
            _CachedRemainingTimeText.text = UnityGuiUtils.GetFormattedTimeString((int)remainingSeconds);
        }

        private void OnDestroy()
        {
            // Guards against unsubscribing when the object is destroyed before Start has run
            // InitComponents.
            if (_Initialized)
            {
                _CachedBuilding._OnUpgradeStarted -= OnBuildingUpgradeStarted;
                _CachedBuilding._OnUpgradeFinished -= OnBuildingUpgradeFinished;
            }
        }

        private void EnableBar()
        {
            // Does nothing before initialization, because the visual root is not cached yet.
            if (_Initialized)
            {
                _CachedBarVisualRoot.gameObject.SetActive(true);
                this.enabled = true;
            }
        }

        private void DisableBar()
        {
            if (_Initialized)
            {
                _CachedBarVisualRoot.gameObject.SetActive(false);
                this.enabled = false;
            }
        }

        private void OnBuildingUpgradeStarted()
        {
            EnableBar();
        }

        private void OnBuildingUpgradeFinished()
        {
            DisableBar();
        }

        private void InitComponents()
        {
            var hudComponentCarriers = GetComponent<HUDWorldSpaceAnchor>();
            _CachedProgressBar = hudComponentCarriers.GetHudComponent<ProgressBarHUDComponent>(_ProgressBarComponentID);
            _CachedRemainingTimeText = hudComponentCarriers.GetHudComponent<Text>(_RemainingTimeTextComponentID);
            _CachedBarVisualRoot = hudComponentCarriers.GetHudComponent<Transform>(_BarVisualRootID);

            // A missing HUD part is only logged, and setup continues regardless.
            if(_CachedBarVisualRoot == null || _CachedRemainingTimeText == null || _CachedProgressBar == null)
            {
                Debug.LogError(TAG + gameObject.name + " has not initialized components on HUD, check HUD prefab");
            }

            // The building comes from this object or a parent, and the upgrade subscriptions are
            // made on it here.
            _CachedBuilding = GetComponentInParent<MilitaryBaseBuildingBase>();
            _CachedBuilding._OnUpgradeStarted += OnBuildingUpgradeStarted;
            _CachedBuilding._OnUpgradeFinished += OnBuildingUpgradeFinished;

            _Initialized = true;
        }
    }
}
