/*
 * Null-tolerant helpers for arrays: emptiness and index checks, thin wrappers over the
 * System.Array searches, and the runtime type name of each element.
 */
namespace Our
{
	public static class ArrayExtensions
	{
		private const string TAG = "ArrayExtensions: ";


		//******************************************
		public static bool IsEmptyOrNull<T>(this T[] array)
		{
			return array == null || array.Length == 0;
		}
		//------------------------------------------
		public static int IndexOf<T>(this T[] array, T item)
		{
			// System.Array.IndexOf gives -1 when the item is missing and throws on a null array.
			return System.Array.IndexOf(array, item);
		}
		//------------------------------------------
		public static int FindIndex<T>(this T[] array, System.Predicate<T> match)
		{
			return System.Array.FindIndex(array, match);
		}
		//------------------------------------------
		public static bool IsValidIndex<T>(this T[] array, int index)
		{
			return array != null && index >= 0 && index < array.Length;
		}
		//------------------------------------------
		public static string[] GetTypeNameList<T>(this T[] objectList) where T : class
		{
			string[] stringArray = null;

			// A null or empty input gives null, not an empty array. Each element must be non-null,
			// since GetType is called on it; for example { new List<int>(), "a" } gives {
			// "List`1", "String" }.
			if (objectList != null && objectList.Length > 0)
			{
				stringArray = new string[objectList.Length];

				for (int ii = 0; ii < objectList.Length; ++ii)
					stringArray[ii] = objectList[ii].GetType().Name;
			}

			return stringArray;
		}
	}
}
