/*
 * Null-tolerant checks plus small in-place edits for lists: adding without duplicates, resizing,
 * reading or dropping the last item, and shuffling.
 */
using System.Collections.Generic;


namespace Our
{
	public static class ListExtensions
	{
		private const string TAG = "ListExtensions: ";


		//******************************************
		public static bool IsEmptyOrNull<T>(this ICollection<T> collection)
		{
			// Takes any ICollection, so it works for lists, sets and dictionaries alike.
			return collection == null || collection.Count == 0;
		}
		//------------------------------------------
		public static bool IsValidIndex<T>(this List<T> list, int index)
		{
			return list != null && index >= 0 && index < list.Count;
		}
		//------------------------------------------
		/// <summary>Adds the item unless the list already holds it; returns true when added.</summary>
		public static bool AddWithoutDuplicate<T>(this List<T> list, T item)
		{
			// Contains scans linearly with the type's default equality, so duplicates are judged
			// by Equals, not by reference, where the type overrides it.
			if (list.Contains(item))
				return false;

			list.Add(item);
			return true;
		}
		//------------------------------------------
		/// <summary>Cuts the list to the size, or grows it with default items.</summary>
		public static void SetSize<T>(this List<T> list, int size)
		{
			// Size must not be negative, or RemoveRange throws. For example, a count of 5 and a
			// size of 3 removes the 2 items from index 3, while a count of 2 and a size of 4
			// appends two default values.
			if (list.Count > size)
				list.RemoveRange(size, list.Count - size);

			while (list.Count < size)
				list.Add(default(T));
		}


		//******************************************
		public static T Last<T>(this List<T> list)
		{
			// An empty list gives default(T) instead of throwing, so a null or 0 result can also
			// mean "no items".
			return list.Count > 0 ? list[list.Count - 1] : default(T);
		}
		//------------------------------------------
		public static T LastNoCheck<T>(this List<T> list)
		{
			// Throws on an empty list; use it only where a count above zero is known.
			return list[list.Count - 1];
		}
		//------------------------------------------
		public static void RemoveLast<T>(this List<T> list)
		{
			if (list.Count > 0)
				list.RemoveAt(list.Count - 1);
		}
		//------------------------------------------
		public static void Shuffle<T>(this List<T> list)
		{
			// Fisher–Yates shuffle: each slot from the back swaps with a random slot at or before
			// it. Random.Range on ints excludes its upper bound, so ii + 1 lets an item stay in
			// place, and the result follows UnityEngine.Random's shared seed.
			for (int ii = list.Count - 1; ii > 0; --ii)
			{
				int jj = UnityEngine.Random.Range(0, ii + 1);
				T item = list[ii];
				list[ii] = list[jj];
				list[jj] = item;
			}
		}
	}
}
