/*
 * Keeps one soft-currency indicator in step with the player's current and maximum amount for its
 * configured SoftCurrencyType. Subscriptions are added in Start and removed in OnDestroy. Both
 * change events lead to the same refresh, which writes Value and MaxValue only when an indicator
 * is present.
 */
namespace Our.UI
{
	using UnityEngine;

	/**
	 * This script updates CurrencyValueIndicator according to changes in GameData.PlayerDataHandler
	 * and handles FastForwardAnimation on start.
	 */
	public class PlayerStatusBarSoftCurrencyIndicatorBase : PlayerStatusBarCurrencyIndicatorBase
	{
		private const string TAG = "PlayerStatusBarSoftCurrencyIndicatorBase: ";

		[SerializeField]
		private SoftCurrencyType _SoftCurrencyType = default;

		public SoftCurrencyType SoftCurrencyType
		{
			get
			{
				return this._SoftCurrencyType;
			}
		}

		protected void Start()
		{
			// Subscribing here and removing in OnDestroy keeps the player data handler from
			// calling into a destroyed component.
			GameData.Get().PlayerDataHandler._OnSoftCurrencyChanged += OnSoftCurrencyChanged;
			GameData.Get().PlayerDataHandler._OnMaxSoftCurrencyChanged += OnMaxSoftCurrencyChanged;

			this.UpdateSoftCurrencyUI();

			if (this.CurrencyValueIndicator != null)
			{
				// Snaps to the loaded amount so the first display does not animate up from zero.
				this.CurrencyValueIndicator.FastForwardAnimation();
			}
		}

		protected void OnDestroy()
		{
			GameData.Get().PlayerDataHandler._OnSoftCurrencyChanged -= this.OnSoftCurrencyChanged;
			GameData.Get().PlayerDataHandler._OnMaxSoftCurrencyChanged -= this.OnMaxSoftCurrencyChanged;
		}

		/// <summary>
		/// Both handlers ignore their arguments and re-read the current and maximum amounts from
		/// player data.
		/// </summary>
		private void OnSoftCurrencyChanged(SoftCurrency newCurrencyValue, SoftCurrency oldCurrencyValue)
		{
			this.UpdateSoftCurrencyUI();
		}

		private void OnMaxSoftCurrencyChanged(SoftCurrency newCurrencyValue, SoftCurrency oldCurrencyValue)
		{
			this.UpdateSoftCurrencyUI();
		}

		private void UpdateSoftCurrencyUI()
		{
			if (this.CurrencyValueIndicator != null)
			{
				var playerDataHandler = GameData.Get().PlayerDataHandler;
				CurrencyValueIndicator.Value = playerDataHandler.CurrentSoftCurrency[this.SoftCurrencyType];
				CurrencyValueIndicator.MaxValue = playerDataHandler.MaxSoftCurrency[this.SoftCurrencyType];
			}
		}

		/// <summary>
		/// Refreshes and snaps the display at once, skipping the animation that a normal change
		/// would play.
		/// </summary>
		public void ForceUpdateSoftCurrencyUI()
		{
			if (this.CurrencyValueIndicator != null)
			{
				this.UpdateSoftCurrencyUI();
				this.CurrencyValueIndicator.FastForwardAnimation();
			}
		}
	}
}
