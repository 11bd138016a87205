/*
 * Parameterless callback type raised when a UI element becomes visible.
 */
namespace Our.UI
{
	public delegate void UiBecameVisible();
}
