/*
 * Predicate-based helpers over IEnumerable<T>: first match, any match, match count and a per-item
 * action. Each walks the collection once, and the search methods stop at the first match.
 */
using System.Collections.Generic;


namespace Our
{
	public static class IEnumerableExtensions
    {
		private const string TAG = "IEnumerableExtensions: ";


		//******************************************
		public static T Find<T>(this IEnumerable<T> collection, System.Predicate<T> match)
        {
			// Returns default(T) when nothing matches, which looks the same as a matching default
			// value; the bool overload tells the two apart.
			T result;
			Find(collection, match, out result);

			return result;
		}

		//------------------------------------------
		public static bool Find<T>(this IEnumerable<T> collection, System.Predicate<T> match, out T result)
        {
			bool hasFound = false;
			result = default(T);

			foreach (T item in collection)
            {
				if(match(item))
                {
					result = item;
					hasFound = true;
					break;
                }
            }

			return hasFound;
        }

		//------------------------------------------
		public static bool Contains<T>(this IEnumerable<T> collection, System.Predicate<T> match)
        {
			bool found = false;

			foreach(T item in collection)
            {
				if(match(item))
                {
					found = true;
					break;
                }
            }

			return found;
        }

		//------------------------------------------
		public static int CalculateCount<T>(this IEnumerable<T> collection, System.Predicate<T> match)
		{
			int count = 0;

			foreach (T item in collection)
			{
				// For example, counting even numbers in 1, 2, 4 gives 2.
				if (match(item))
					count++;
			}

			return count;
		}

		//------------------------------------------
		public static void ForEach<T>(this IEnumerable<T> collection, System.Action<T> action)
		{
			foreach (T item in collection)
				action(item);
		}
    }
}
