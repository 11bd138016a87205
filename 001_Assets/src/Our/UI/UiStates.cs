/*
 * Four screen states. Opening and Closing sit between Closed and Opened, and Closed is 0, the
 * default.
 */
namespace Our.UI{
	public enum ScreenState
	{
		Closed,
		Opened,
		Closing,
		Opening
	}
}
