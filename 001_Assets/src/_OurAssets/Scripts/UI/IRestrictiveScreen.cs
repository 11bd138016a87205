namespace Our.UI
{
	/// <summary>
	/// Marker for screens that restrict the base controls while open (see RestrictiveScreensWatcher).
	/// </summary>
	public interface IRestrictiveScreen
	{
	}
}
