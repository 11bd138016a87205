/*
 * Extension shortcuts for string.IsNullOrEmpty and string.Format; Format_ throws as string.Format
 * does on a bad format or a missing argument.
 */
namespace Our
{
	public static class StringExtensions
	{
		private const string TAG = "StringExtensions: ";


		//******************************************
		public static bool IsEmptyOrNull(this string text)
		{
			return string.IsNullOrEmpty(text);
		}
		//------------------------------------------
		public static string Format_(this string format, params object[] args)
		{
			return string.Format(format, args);
		}
	}
}
