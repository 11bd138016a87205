/*
 * Drives the shared building progress bar with the upgrade timer of the first commander ability in
 * the arsenal that is upgrading. The component turns itself on only while the arsenal is built and
 * such an ability exists. Through the base OnEnable/OnDisable, this also shows or hides the bar.
 * The state is re-evaluated after Start and on every ability start-upgrade or finish-upgrade
 * event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	public class HUDBuildingSpecialProgressBarArsenal : HUDBuildingSpecialProgressBarBase
	{
		private const string TAG = "HUDBuildingSpecialProgressBarArsenal: ";

		private CommanderAbilityDataHandler _CommanderAbility;
		
		protected override void Start() {
			base.Start();
			GameData gameData = GameData.Get();
			gameData.ArsenalBuildingDataHandler._OnAbilityStartUpgrade += OnAbilityStartUpgrade;
			gameData.ArsenalBuildingDataHandler._OnAbilityFinishUpgrade += OnAbilityFinishUpgrade;

			UpdateState();
		}

		protected void OnDestroy() {
			GameData gameData = GameData.Get();
			gameData.ArsenalBuildingDataHandler._OnAbilityStartUpgrade -= OnAbilityStartUpgrade;
			gameData.ArsenalBuildingDataHandler._OnAbilityFinishUpgrade -= OnAbilityFinishUpgrade;
		}

		/// <summary>
		/// Remaining time divided by the next level's upgrade time, clamped to 0..1. For example,
		/// 30 s left of 120 gives 0.25, which the base inverts to 0.75 filled.
		/// </summary>
		protected override float GetProgressBarRelativeProgress() {
			float time = _CommanderAbility.UpgradeTimer.GetRemainingTimeSecons();
			return Mathf.Clamp01(time / _CommanderAbility.GetNextLevelAbilityData()._UpgradeTime);
		}

		protected override int GetRemainingTimeSeconds() {
			// The cast truncates, so 59.9 s shows as 59.
			return (int)_CommanderAbility.UpgradeTimer.GetRemainingTimeSecons();
		}


		private void UpdateState() {
			ArsenalBuildingDataHandler arsenalHandler = GameData.Get().ArsenalBuildingDataHandler;
			// Cleared first so an ability that has finished is never kept.
			_CommanderAbility = null;
			if (arsenalHandler.IsBuildingBuilt) {
				//get the first upgrading ability
				_CommanderAbility = arsenalHandler.CommanderAbilityDataHandlers.Find(ca => ca.IsUpgrading());
				if (_CommanderAbility != null) {
					enabled = true;
					return;
				}
			}
			// Disabling stops Update, which reads _CommanderAbility, and hides the bar through the
			// base OnDisable.
			enabled = false;
		}

		private void OnAbilityStartUpgrade(CommanderAbilityDataHandler commanderAbilityDataHandler) {
			UpdateState();
		}

		private void OnAbilityFinishUpgrade(CommanderAbilityDataHandler commanderAbilityDataHandler) {
			UpdateState();
		}
	}
}
