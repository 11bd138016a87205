/*
 * Parameterless callback type raised once a UI has finished opening.
 */
namespace Our.UI
{
	public delegate void UiOpenedDelegate();
}
