// The settings, credits and inbox widgets import this namespace; the extension methods they call are declared in Our and Our.UI.
namespace Our.ExtensionMethods
{
}
