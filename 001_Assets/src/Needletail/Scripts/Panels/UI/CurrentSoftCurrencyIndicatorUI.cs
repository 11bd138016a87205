/*
 * A second soft-currency indicator that inherits everything from
 * PlayerStatusBarSoftCurrencyIndicatorBase.
 */
using UnityEngine;

namespace Our.UI
{
	public class CurrentSoftCurrencyIndicatorUI : PlayerStatusBarSoftCurrencyIndicatorBase
	{
		private const string TAG = "CurrentSoftCurrencyIndicatorUI: ";
	}
}
