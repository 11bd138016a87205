/*
 * Soft-currency status-bar indicator that takes all its behaviour from its base.
 */
using Our;
using UnityEngine;

namespace Our.UI
{
	public class CurrentResourcesIndicatorUI : PlayerStatusBarSoftCurrencyIndicatorBase
	{
		private const string TAG = "CurrentResourcesIndicatorUI: ";
	}
}
