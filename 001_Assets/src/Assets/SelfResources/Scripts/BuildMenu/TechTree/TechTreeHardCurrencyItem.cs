namespace Our.UI
{
	/// <summary>
	/// Tech tree item: the hard currency a commander level rewards.
	/// </summary>
	public class TechTreeHardCurrencyItem : TechTreeItemBase
	{
		private const string TAG = "TechTreeHardCurrencyItem: ";

		public override bool CheckDataValidity(object data)
		{
			// Data is the hard currency amount, so only a boxed int matches.
			return data is int;
		}

		protected override void RebuildGUI()
		{
			SetDescription(((int)Data).ToString());
		}
	}
}
