/*
 * Keeps released Unity Objects in a list and hands them back last in, first out, instantiating
 * from a prefab when none is left. Neither Release nor Get changes the object itself, so
 * activating or resetting it is up to the caller.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    public class ObjectPool
    {
        private const string TAG = "ObjectPool: ";

        List<Object> _Pool = new List<Object>();

        /// <summary>
        /// Null is ignored; an object released twice is stored twice.
        /// </summary>
        public void Release(Object obj)
        {
            if(obj != null)
            {
                _Pool.Add(obj);
            }
        }

        public Object Get()
        {
            Object obj = null;

            // Unity's == treats destroyed objects as null, so entries destroyed while pooled are
            // removed and skipped.
            while(obj == null && _Pool.Count > 0)
            {
                var index = _Pool.Count - 1;

                obj = _Pool[index];
                _Pool.RemoveAt(index);
            }

            return obj;
        }

        public Object Get(Object prefab)
        {
            var inst = Get();

            if(inst == null)
            {
                if(prefab == null)
                {
                    Debug.LogError(TAG + "Cannot instantiate empty prefab!");
                }
                else
                {
                    inst = Object.Instantiate(prefab);
                }
            }

            return inst;
        }

        /// <summary>
        /// instantiated is true only for a fresh clone. When the pool is empty and prefab is null,
        /// the result is null and the flag stays false.
        /// </summary>
        public Object Get(Object prefab, out bool instantiated)
        {
            var inst = Get();
            instantiated = false;

            if(inst == null)
            {
                if(prefab == null)
                {
                    Debug.LogError(TAG + "Cannot instantiate empty prefab!");
                }
                else
                {
                    inst = Object.Instantiate(prefab);
                    instantiated = true;
                }
            }

            return inst;
        }
    }
}
