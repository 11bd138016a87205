/*
 * Static helpers; Swap exchanges two variables by ref through a temporary.
 */
namespace Our
{
	public static class CUtils
	{
		private const string TAG = "CUtils: ";


		//******************************************
		public static void Swap<T>(ref T lhs, ref T rhs)
		{
			T temp = lhs;
			lhs = rhs;
			rhs = temp;
		}
	}
}
