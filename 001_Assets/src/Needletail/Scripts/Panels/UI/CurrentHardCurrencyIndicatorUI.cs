/*
 * Keeps the hard-currency value on the status bar in step with PlayerDataHandler: Start shows the
 * stored amount without animation and subscribes to changes, and each change writes the new amount
 * to the indicator the base class resolved in Awake.
 */
using Our;
using UnityEngine;

namespace Our.UI
{
	public class CurrentHardCurrencyIndicatorUI : PlayerStatusBarCurrencyIndicatorBase
	{
		private const string TAG = "CurrentHardCurrencyIndicatorUI: ";

		protected new void Start()
		{
			GameData.Get().PlayerDataHandler._OnHardCurrencyChanged += OnHardCurrencyChanged;
			UpdateHardCurrencyUI(GameData.Get().PlayerDataHandler.HardCurrency);
			if (CurrencyValueIndicator != null)
			{
				CurrencyValueIndicator.FastForwardAnimation();
			}
		}

		protected void OnDestroy()
		{
			GameData.Get().PlayerDataHandler._OnHardCurrencyChanged -= OnHardCurrencyChanged;
		}

		private void OnHardCurrencyChanged(int newHardCurrency, int oldHardCurrency)
		{
			UpdateHardCurrencyUI(newHardCurrency);
		}

		/// <summary>
		/// Re-reads the stored amount and skips the animation; PlayerStatusBarScreen calls this
		/// each time it opens.
		/// </summary>
		public void ForceUpdateCurrencyUI()
		{
			if (CurrencyValueIndicator != null)
			{
				PlayerDataHandler playerDataHandler = GameData.Get().PlayerDataHandler;
				UpdateHardCurrencyUI(playerDataHandler.HardCurrency);
				CurrencyValueIndicator.FastForwardAnimation();
			}
		}

		private void UpdateHardCurrencyUI(int newHardCurrency)
		{
			if (CurrencyValueIndicator != null)
			{
				CurrencyValueIndicator.Value = newHardCurrency;
			}
		}
	}
}
