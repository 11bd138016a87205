namespace Our.UI
{
	/// <summary>
	/// Indicator for real money cost: shows the price as the hard currency indicator shows a cost.
	/// </summary>
	public class ShopScreenMoneyCostIndicator : ShopScreenHardCurrencyCostIndicator
	{
	}
}
