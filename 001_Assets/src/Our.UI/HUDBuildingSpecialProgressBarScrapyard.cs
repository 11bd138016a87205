/*
 * Drives a HUD progress bar for the scrapyard that follows the running scout mission with the most
 * time left. The mission started and finished events both rerun UpdateState. UpdateState picks the
 * slot and enables the component only when a slot was found, and the two overrides read that
 * slot's timer and mission data for the base class.
 */
using UnityEngine;

namespace Our.UI
{
    public class HUDBuildingSpecialProgressBarScrapyard : HUDBuildingSpecialProgressBarBase
    {
        private const string TAG = "HUDBuildingSpecialProgressBarScrapyard: ";

        //Slot To Access, Will have the slot of the mission with the highest remaining time
        private int _SlotIndex = -1;

        protected override void Start()
        {
            base.Start();

            var gameData = GameData.Get();
            gameData.ScrapyardDataHandler._OnScoutMissionStarted += OnScoutMissionStarted;
            gameData.ScrapyardDataHandler._OnScoutMissionFinished += OnScoutMissionFinished;

            UpdateState();
        }

        protected void OnDestroy()
        {
            var gameData = GameData.Get();
            gameData.ScrapyardDataHandler._OnScoutMissionStarted -= OnScoutMissionStarted;
            gameData.ScrapyardDataHandler._OnScoutMissionFinished -= OnScoutMissionFinished;
        }

        protected override float GetProgressBarRelativeProgress()
        {
            var scrapyard = GameData.Get().ScrapyardDataHandler;

            float remainingSeconds = scrapyard.GetOngoingScoutMissionTimer(_SlotIndex).GetRemainingTimeSecons();

            // Remaining seconds over the mission's full duration, clamped to 0..1. For example, 30
            // seconds left of a 120-second mission gives 0.25.
            return Mathf.Clamp01(remainingSeconds / scrapyard.GetOngoingScoutMissionData(_SlotIndex).MissionDurationSecs);
        }

        protected override int GetRemainingTimeSeconds()
        {
            var scrapyard = GameData.Get().ScrapyardDataHandler;

            // The cast truncates, so 7.6 seconds reports as 7.
            return (int)scrapyard.GetOngoingScoutMissionTimer(_SlotIndex).GetRemainingTimeSecons();
        }

        private void UpdateState()
        {
            var scrapyard = GameData.Get().ScrapyardDataHandler;

            _SlotIndex = -1;
            bool progressBarVisible = false;

            if (scrapyard.IsBuildingBuilt)
            {
                for (int i = 0; i < scrapyard.GetOngoingScoutMissionSlotCount(); i++)
                {
                    // Counts only slots with a mission under way whose rewards cannot be collected
                    // yet, so finished missions that wait for collection do not keep the bar up.
                    if (scrapyard.IsOngoingScoutMissionOnSlot(i) && !scrapyard.CanCollectRewardsFromMission(i))
                    {
                        // Keeps the longest remaining timer, and on a tie the lower slot stays
                        // chosen.
                        if (!_SlotIndex.IsValidIndex() || scrapyard.GetOngoingScoutMissionTimer(i).GetRemainingTimeSecons() > scrapyard.GetOngoingScoutMissionTimer(_SlotIndex).GetRemainingTimeSecons())
                        {
                            _SlotIndex = i;
                        }
                    }
                }

                // Visibility comes from whether a slot was found, so a built scrapyard with no
                // qualifying mission disables the bar.
                progressBarVisible = _SlotIndex.IsValidIndex();
                if (progressBarVisible)
                {
                    this.enabled = true;
                    return;
                }
            }

            this.enabled = false;
        }

        private void OnScoutMissionStarted(int ongoingMissionSlotIndex)
        {
            UpdateState();
        }

        private void OnScoutMissionFinished(int ongoingMissionSlotIndex)
        {
            UpdateState();
        }
    }
}
