/*
 * Drives the shared building progress bar with the cover-creation slot in the cover building that
 * has the most time left. The component is enabled only while the building is built and reports
 * that it is creating covers. State is re-evaluated on start-creating and finish-creating events,
 * and on a created-covers count change from any handler in
 * CoverDataHandlerHelper.CoverDataHandlerList. Every subscription made in Start is removed in
 * OnDestroy over the same list.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	public class HUDBuildingSpecialProgressBarCover : HUDBuildingSpecialProgressBarBase
	{
		private const string TAG = "HUDBuildingSpecialProgressBarCover: ";

		/// <summary>
		/// Slot whose timer is displayed. -1 stands for no slot and is restored at the start of
		/// every UpdateState.
		/// </summary>
		private int _SlotIndex = -1;
		
		protected override void Start() {
			base.Start();
			GameData gameData = GameData.Get();
			gameData.CoverBuildingDataHandler._OnStartedCreatingCover += OnStartedCreatingCover;
			gameData.CoverBuildingDataHandler._OnFinishedCreatingCover += OnFinishedCreatingCover;
			
			// Subscribes to every cover handler, so a count change of any cover type re-runs
			// UpdateState.
			for (int i = 0; i < CoverDataHandlerHelper.CoverDataHandlerList.Length; i++) {
				CoverDataHandlerBase coverDataHandler = CoverDataHandlerHelper.CoverDataHandlerList[i];
				coverDataHandler._OnCreatedCoversCountChanged += OnCreatedCoversCountChanged;
			}
			
			UpdateState();
		}
		
		protected void OnDestroy() {
			GameData gameData = GameData.Get();
			gameData.CoverBuildingDataHandler._OnStartedCreatingCover -= OnStartedCreatingCover;
			gameData.CoverBuildingDataHandler._OnFinishedCreatingCover -= OnFinishedCreatingCover;
			
			for (int i = 0; i < CoverDataHandlerHelper.CoverDataHandlerList.Length; i++) {
				CoverDataHandlerBase coverDataHandler = CoverDataHandlerHelper.CoverDataHandlerList[i];
				coverDataHandler._OnCreatedCoversCountChanged -= OnCreatedCoversCountChanged;
			}
		}
		
		protected override float GetProgressBarRelativeProgress() {
			CoverInstituteBuildingDataHandler coverInstituteBuilding = GameData.Get().CoverBuildingDataHandler;
			float time = coverInstituteBuilding.GetCreatingCoverTimer(_SlotIndex).GetRemainingTimeSecons();
			// Remaining time over the slot's reference creation time, clamped to 0..1. For
			// example, 45 s of 180 gives 0.25.
			return Mathf.Clamp01(time / coverInstituteBuilding.GetReferenceCreateCoverTime(_SlotIndex));
		}
		
		protected override int GetRemainingTimeSeconds() {
			CoverInstituteBuildingDataHandler coverInstituteBuilding = GameData.Get().CoverBuildingDataHandler;
			return (int)coverInstituteBuilding.GetCreatingCoverTimer(_SlotIndex).GetRemainingTimeSecons();
		}
		
		private void UpdateState() {
			CoverInstituteBuildingDataHandler coverInstituteBuilding = GameData.Get().CoverBuildingDataHandler;
			_SlotIndex = -1;
			bool isActive = false;
			if (coverInstituteBuilding.IsBuildingBuilt) {
				isActive = coverInstituteBuilding.IsCreatingCovers();
				if (isActive) {
					// find longest timer
					for (int i = 0; i < coverInstituteBuilding.GetCurrentPlayerCreatingCoverSlotsCount(); i++) {
						if (coverInstituteBuilding.IsCreatingCover(i)) {
							// The strict > keeps the earlier slot when two timers are equal.
							if (!_SlotIndex.IsValidIndex() || coverInstituteBuilding.GetCreatingCoverTimer(i).GetRemainingTimeSecons() > coverInstituteBuilding.GetCreatingCoverTimer(_SlotIndex).GetRemainingTimeSecons()) {
								_SlotIndex = i;
							}
						}
					}

					// Enabling here lets Update start reading the timer of _SlotIndex.
					enabled = true;
					return;
				}
			}
			// Reached when the building is not built or is not creating covers. Update then stops
			// and the bar hides.
			enabled = false;
		}
		
		private void OnStartedCreatingCover(int slotIndex, CoverDataHandlerBase coverDataHandler) {
			UpdateState();
		}
		
		private void OnFinishedCreatingCover(int slotIndex, CoverDataHandlerBase coverDataHandler) {
			UpdateState();
		}
		
		private void OnCreatedCoversCountChanged(CoverDataHandlerBase coverDataHandler, int newCoverCount, int oldCoverCount) {
			UpdateState();
		}
	}
}
