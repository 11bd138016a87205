namespace Our
{
	/// <summary>
	/// A building that unlocks and levels a cover type.
	/// </summary>
	public interface ICoverBuildingDataHandler
	{
		CoverDataHandlerBase CoverDataHandler { get; }
	}
}
