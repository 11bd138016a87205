/*
 * Int helpers: an index is valid when it is non-negative, with -1 as the invalid marker.
 * ContainsBit tests one bit; for example, 5 (binary 101) contains bits 0 and 2.
 */
using UnityEngine;

namespace Our
{
    public static class IntExtensions
    {
		private const string TAG = "IntExtensions: ";
		public const int _InvalidIndex = -1;


		//******************************************
		public static bool IsValidIndex(this int index)
        {
            return index >= 0;
        }
		//------------------------------------------
		public static bool ContainsBit(this int value, int bitIndex)
        {
			return (value & (1 << bitIndex)) != 0;
        }
    }
}
