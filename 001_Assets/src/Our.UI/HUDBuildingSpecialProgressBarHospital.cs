/*
 * Drives a HUD progress bar for the hospital that follows the occupied bed with the most healing
 * time left. Start subscribes to the hospital's healing start and finish events and to the
 * injured-count event of each soldier data handler, and OnDestroy removes the same subscriptions.
 * Every one of these events just reruns UpdateState, which picks the bed again and enables or
 * disables the component. The two overrides then read that bed's timer for the base class.
 */
using UnityEngine;

namespace Our.UI
{
    public class HUDBuildingSpecialProgressBarHospital : HUDBuildingSpecialProgressBarBase
    {
        private const string TAG = "HUDBuildingSpecialProgressBarHospital: ";

        //Bed To Access, Will have the index of the bed with the highest remaining time to heal
        private int _BedIndex = -1;

        protected override void Start()
        {
            base.Start();

            var gameData = GameData.Get();
            gameData.HospitalDataHandler._OnSoldierStartHealing += OnSoldierStartHealing;
            gameData.HospitalDataHandler._OnSoldierFinishedHealing += OnSoldierFinishedHealing;

            // Registers with each soldier data handler the count reports at this point, so a
            // change in any of their injured counts reruns the bed selection.
            for (int i = 0; i < gameData.GetSoldierDataHandlersCount(); i++)
            {
                var soldierDataHandler = gameData.GetSoldierDataHandler(i);
                soldierDataHandler._OnInjuredSoldiersCountChanged += OnInjuredSoldiersCountChanged;
            }

            // Runs the selection once right away, so a hospital that is already healing shows its
            // bar without waiting for an event.
            UpdateState();
        }

        protected void OnDestroy()
        {
            var gameData = GameData.Get();
            gameData.HospitalDataHandler._OnSoldierStartHealing -= OnSoldierStartHealing;
            gameData.HospitalDataHandler._OnSoldierFinishedHealing -= OnSoldierFinishedHealing;
            for (int i = 0; i < gameData.GetSoldierDataHandlersCount(); i++)
            {
                var soldierDataHandler = gameData.GetSoldierDataHandler(i);
                soldierDataHandler._OnInjuredSoldiersCountChanged -= OnInjuredSoldiersCountChanged;
            }
        }

        protected override float GetProgressBarRelativeProgress()
        {
            var hospital = GameData.Get().HospitalDataHandler;

            float remainingSeconds = hospital.GetRemainingSecondsToHeal(_BedIndex);

            // Gives the share of time still remaining, clamped to 0..1: 45 seconds left of a
            // 60-second reference gives 0.75, and a remaining value above the reference clamps to
            // 1.
            return Mathf.Clamp01(remainingSeconds / hospital.GetReferenceHealingDuration(_BedIndex));
        }

        protected override int GetRemainingTimeSeconds()
        {
            var hospital = GameData.Get().HospitalDataHandler;

            // The cast drops the fraction, so 12.9 seconds left reports as 12.
            return (int)hospital.GetRemainingSecondsToHeal(_BedIndex);
        }

        private void UpdateState()
        {
            var hospital = GameData.Get().HospitalDataHandler;

            // Cleared before each rescan so a bed from an earlier pass is not kept once healing
            // stops.
            _BedIndex = -1;
            bool progressBarVisible = false;

            if (hospital.IsBuildingBuilt)
            {
                progressBarVisible = hospital.IsHealingSoldiers();
                if (progressBarVisible)
                {
                    _BedIndex = -1;
                    for (int i = 0; i < hospital.CurrentHealCapacity; i++)
                    {
                        if (hospital.IsBedOccupied(i))
                        {
                            // The first occupied bed is taken while no valid index is held, and a
                            // later bed replaces it only when its time is strictly longer. With
                            // beds 0, 1 and 2 at 30, 90 and 90 seconds, bed 1 wins.
                            if (!_BedIndex.IsValidIndex() || hospital.GetRemainingSecondsToHeal(i) > hospital.GetRemainingSecondsToHeal(_BedIndex))
                            {
                                _BedIndex = i;
                            }
                        }
                    }

                    this.enabled = true;
                    return;
                }
            }

            this.enabled = false;
        }

        private void OnSoldierStartHealing(int bedIndex, string soldierGameDataTypeID)
        {
            UpdateState();
        }

        private void OnSoldierFinishedHealing(int bedIndex, string soldierGameDataTypeID)
        {
            UpdateState();
        }

        private void OnInjuredSoldiersCountChanged(int newInjuredSoldiersCount)
        {
            UpdateState();
        }
    }
}
