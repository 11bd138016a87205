/*
 * Parameterless callback type raised when a UI begins opening.
 */
namespace Our.UI
{
	public delegate void UiOpeningDelegate();
}
