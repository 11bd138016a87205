/*
 * Parameterless callback type raised when a UI element becomes invisible.
 */
namespace Our.UI
{
	public delegate void UiBecameInvisible();
}
