/*
 * Drives a HUD progress bar for the workshop that follows one emplacement currently upgrading.
 * Start subscribes to the emplacement upgrade start and finish events, and both of them rerun
 * UpdateState. UpdateState caches that emplacement, and the two overrides read its upgrade timer.
 */
using UnityEngine;

namespace Our.UI
{
    public class HUDBuildingSpecialProgressBarWorkshop : HUDBuildingSpecialProgressBarBase
    {
        private const string TAG = "HUDBuildingSpecialProgressBarWorkshop: ";

        private EmplacementDataHandlerBase _Emplacement;

        protected override void Start()
        {
            base.Start();

            var gameData = GameData.Get();
            gameData.WorkshopBuildingDataHandler._OnEmplacementStartUpgrading += OnEmplacementStartUpgrading;
            gameData.WorkshopBuildingDataHandler._OnEmplacementFinishUpgrading += OnEmplacementFinishUpgrading;

            UpdateState();
        }

        protected void OnDestroy()
        {
            var gameData = GameData.Get();
            gameData.WorkshopBuildingDataHandler._OnEmplacementStartUpgrading -= OnEmplacementStartUpgrading;
            gameData.WorkshopBuildingDataHandler._OnEmplacementFinishUpgrading -= OnEmplacementFinishUpgrading;
        }

        protected override float GetProgressBarRelativeProgress()
        {
            float remainingSeconds = _Emplacement.UpgradeTimer.GetRemainingTimeSecons();
            // Divides the remaining upgrade seconds by the _UpgradeTime of the emplacement's
            // next-level data and clamps the result to 0..1.
            return Mathf.Clamp01(remainingSeconds / _Emplacement.GetNextLevelEmplacementData()._UpgradeTime);
        }

        protected override int GetRemainingTimeSeconds()
        {
            return (int)_Emplacement.UpgradeTimer.GetRemainingTimeSecons();
        }



        private void UpdateState()
        {
            var workshop = GameData.Get().WorkshopBuildingDataHandler;

            // Reset first, so the bar turns off once no emplacement is upgrading.
            _Emplacement = null;

            if (workshop.IsBuildingBuilt)
            {
                // Find returns the first upgrading emplacement in list order, or null. If several
                // are upgrading, only the earliest in the list is tracked.
                _Emplacement = workshop.EmplacementList.Find((EmplacementDataHandlerBase e) => { return e.IsUpgrading(); });

                if(_Emplacement != null)
                {
                    this.enabled = true;
                    return;
                }
            }

            this.enabled = false;
        }

        private void OnEmplacementStartUpgrading(EmplacementDataHandlerBase emplacementDataHandler)
        {
            UpdateState();
        }

        private void OnEmplacementFinishUpgrading(EmplacementDataHandlerBase emplacementDataHandler)
        {
            UpdateState();
        }
    }

}
