/*
 * Parameterless callback type raised when a UI begins closing.
 */
namespace Our.UI
{
	public delegate void UiClosingDelegate();
}
