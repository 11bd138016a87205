/*
 * Runs an ad-gated timed boost with a saved timer. Initialize supplies the settings and save key,
 * loads the timer and hooks its zero event. ActivateBoost shows a confirmation, or a warning when
 * no ad is available. Confirming opens an ad whose completion starts and saves the timer and
 * raises _OnBoostActivated. When the timer reaches zero it is stopped and saved, and
 * _OnBoostDeactivated is raised.
 */
namespace Our
{
	using System;
	using UnityEngine;
	using UnityEngine.Serialization;
	using Our.UI;

	[Serializable]
	public class UnitCreationBoostDataHandler
	{
		private const string TAG = "UnitCreationBoostDataHandler: ";

		public System.Action
			_OnBoostActivated;

		public System.Action
			_OnBoostDeactivated;

		[FormerlySerializedAs("_HealingBoostConfirmConfig"), SerializeField]
		private GamePurchaseManager.GeneralMessageConfiguration
			_BoostConfirmConfig = new GamePurchaseManager.GeneralMessageConfiguration();

		private UnitCreationBoostData _UnitCreationBoostData;
		private string _SaveKeyBase;
		private GameDataTimer _BoostTimer = new GameDataTimer();

		public IRemainingTime BoostTimer
		{
			get
			{
				return this._BoostTimer;
			}
		}

		/// <summary>
		/// Must run before the getters, which read _UnitCreationBoostData. Removing the handler
		/// before adding it means repeated calls leave only one subscription.
		/// </summary>
		public void Initialize(UnitCreationBoostData unitCreationBoostData, string saveKey)
		{
			this._UnitCreationBoostData = unitCreationBoostData;
			this._SaveKeyBase = saveKey;
			this._BoostTimer.Load(GameSaveController.Get(), this.GetBoostTimerSaveKey());
			this._BoostTimer._OnReachZero -= this.OnBoostTimerFinished;
			this._BoostTimer._OnReachZero += this.OnBoostTimerFinished;
		}

		public void ResetBoost()
		{
			this._BoostTimer.FastForwardTimerToNow();
		}

		/// <summary>
		/// Active means the timer has time left, while CanActivateBoost checks a separate property,
		/// IsRunning.
		/// </summary>
		public bool IsBoostActive()
		{
			return this._BoostTimer.GetRemainingTimeSecons() > 0;
		}

		public bool CanActivateBoost()
		{
			return !this._BoostTimer.IsRunning;
		}

		public void ActivateBoost()
		{
			if (this.CanActivateBoost())
			{
				if (AdsPlayer.Get().IsAdAvailable())
				{
					// The button label is rebuilt from the current duration and bonus just before
					// the dialog opens.
					this.UpdateBoostConfirmButton();
					GamePurchaseManager.Get().ShowGeneralMessage(_BoostConfirmConfig, OpenAdsForBoost);
				}
				else
				{
					AdsPlayer.Get().ShowWarningAboutNoAvailableAds(_BoostConfirmConfig._Icon);
				}
			}
		}

		public int GetBoostTotalDurationSecs()
		{
			return this._UnitCreationBoostData._DurationSecs;
		}

		public float GetBoostTimeMultiplier()
		{
			return this._UnitCreationBoostData._CreationTimeMultiplier;
		}

		public float CalcBoostPercentageBonus()
		{
			// With a multiplier of 0.7 the result is (1 - 0.7) * 100 = 30.
			return (1.0f - this.GetBoostTimeMultiplier()) * 100.0f;
		}

		private void OpenAdsForBoost()
		{
			AdsPlayer.Get().OpenAd(this.ExecuteBoost, this._BoostConfirmConfig._Icon);
		}

		private void ExecuteBoost()
		{
			// Checked again when the ad completes; if the timer is already running, nothing is
			// started, saved or raised.
			if (this.CanActivateBoost())
			{
				this._BoostTimer.StartTimer(this.GetBoostTotalDurationSecs());
				this._BoostTimer.Save(GameSaveController.Get(), this.GetBoostTimerSaveKey());

				if (this._OnBoostActivated != null)
				{
					this._OnBoostActivated.Invoke();
				}
			}
		}

		private void OnBoostTimerFinished(GameDataTimer timer)
		{
			// Stopping and saving stores the finished state under the same key that Initialize
			// loads from.
			if (this._BoostTimer.CanFinishTimedOperation)
			{
				this._BoostTimer.StopTimer();
				this._BoostTimer.Save(GameSaveController.Get(), this.GetBoostTimerSaveKey());

				if (this._OnBoostDeactivated != null)
				{
					this._OnBoostDeactivated.Invoke();
				}
			}
		}

		private void UpdateBoostConfirmButton()
		{
			// The localized label gets the duration filled in first; its remaining placeholder
			// then receives the percentage bonus.
			var durationString = TimeFormatter.FormatFromLocString(this._BoostConfirmConfig.ButtonLabelLocKey, this.GetBoostTotalDurationSecs());
			this._BoostConfirmConfig.ButtonLabelText = durationString.Format_(this.CalcBoostPercentageBonus());
		}

		private string GetBoostTimerSaveKey()
		{
			return this._SaveKeyBase;
		}
	}
}
