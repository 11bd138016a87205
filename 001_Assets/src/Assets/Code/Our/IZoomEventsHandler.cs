namespace Our{
	// Begin, update and end of a zoom gesture, for handlers taking all three.
	public interface IZoomEventsHandler : IZoomBeginEventHandler, IZoomUpdateEventHandler, IZoomEndEventHandler
	{
	}
}
