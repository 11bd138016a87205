/*
 * Static wrapper that returns Object.Instantiate's clone of the given prefab.
 */
using UnityEngine;

namespace Our
{
    public static class OurPrefabUtils
    {
        private const string TAG = "OurPrefabUtils: ";

        public static Object Instatiate(Object prefab)
        {
            Object obj = null;
            obj = Object.Instantiate(prefab);
            return obj;
        }
    }
}
