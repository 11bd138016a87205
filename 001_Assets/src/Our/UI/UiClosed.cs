/*
 * Parameterless callback type raised once a UI has finished closing.
 */
namespace Our.UI
{
	public delegate void UiClosedDelegate();
}
