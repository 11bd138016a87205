namespace Our.UI
{
	/// <summary>
	/// Tech tree item: an emplacement a commander level unlocks.
	/// </summary>
	public class TechTreeEmplacementItem : TechTreeItemBase
	{
		private const string TAG = "TechTreeEmplacementItem: ";

		public override bool CheckDataValidity(object data)
		{
			return data is EmplacementDataHandlerBase;
		}

		protected override void RebuildGUI()
		{
			// The cast assumes Data is an EmplacementDataHandlerBase, the type CheckDataValidity
			// accepts.
			SetDescription(((EmplacementDataHandlerBase)Data).EmplacementName);
		}
	}
}
