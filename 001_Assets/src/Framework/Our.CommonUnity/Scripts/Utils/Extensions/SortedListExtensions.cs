/*
 * Dictionary helpers. One inserts or overwrites a value and reports whether the key was new, two
 * copy entries between dictionaries, and one reads a string from a non-generic SortedList.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace Our
{
    public static class SortedListExtensions
    {
		private const string TAG = "SortedListExtensions: ";


		//******************************************
		public static bool AddUnique<T, K>(this IDictionary<T, K> target, T key, K value)
        {
			if(!target.ContainsKey(key))
            {
				target.Add(key, value);
				return true;
            }
			
			// For an existing key, the value is overwritten and false is returned.
			target[key] = value;
			return false;
        }
		//------------------------------------------
		public static void CopyTo<T, K>(this IDictionary<T, K> source, IDictionary<T, K> target)
        {
			// Entries are added, not merged. For a Dictionary target, a key already present makes
			// Add throw, so CleanCopyTo clears the target first.
			foreach (KeyValuePair<T, K> iter in source)
				target.Add(iter);
        }
		//------------------------------------------
		public static void CleanCopyTo<T, K>(this IDictionary<T, K> source, IDictionary<T, K> target)
		{
			target.Clear();
			source.CopyTo(target);
		}
		//------------------------------------------
		public static bool TryGetValue(this SortedList target, string key, out string val)
        {
			int index = -1;
			// A hit converts the stored value with ToString. A miss sets an empty string and
			// returns false.
			if((index = target.IndexOfKey(key)) != -1)
            {
				val = (target.Values as IList)[index].ToString();
				return true;
            }

			val = string.Empty;
			return false;
        }
    }
}
