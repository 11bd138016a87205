namespace Our.UI
{
	/// <summary>
	/// Tech tree item: a building a commander level unlocks.
	/// </summary>
	public class TechTreeBuildingItem : TechTreeItemBase
	{
		private const string TAG = "TechTreeBuildingItem: ";

		public override bool CheckDataValidity(object data)
		{
			return data is BuildingDataHandlerBase;
		}

		protected override void RebuildGUI()
		{
			// The cast assumes Data is a BuildingDataHandlerBase, the type CheckDataValidity
			// accepts.
			SetDescription(((BuildingDataHandlerBase)Data).BuildingName);
		}
	}
}
