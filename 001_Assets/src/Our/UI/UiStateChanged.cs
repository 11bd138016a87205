/*
 * Parameterless callback type raised when a UI's screen state changes.
 */
namespace Our.UI
{
	public delegate void UiStateChanged();
}
