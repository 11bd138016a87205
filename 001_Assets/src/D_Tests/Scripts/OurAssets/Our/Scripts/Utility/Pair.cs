/*
 * Serializable key-value holder whose values live in private serialized fields behind Key and
 * Value properties. StringPair adds copying and an ordering by Key and then by Value, for sorting.
 */
using System;
using UnityEngine;

namespace Our
{
    [Serializable]
    public class Pair<T1, T2>
    {
        //--------------------------------------------------
        // Serialized fields
        //--------------------------------------------------

        [SerializeField] private T1 _Key;
        [SerializeField] private T2 _Value;

        //--------------------------------------------------
        // Init
        //--------------------------------------------------

        public Pair()
        {
            // default(T1) and default(T2): null for reference types, zero for value types.
            Key = default(T1);
            Value = default(T2);
        }

        public Pair(T1 key, T2 value)
        {
            Key = key;
            Value = value;
        }

        //--------------------------------------------------
        // Properties
        //--------------------------------------------------

        public T1 Key { get { return _Key; } set { _Key = value; } }
        public T2 Value { get { return _Value; } set { _Value = value; } }
    }

    [Serializable]
    public class StringPair : Pair<string, string>, IComparable
    {
        /// <summary>
        /// The parameterless base constructor runs first and sets defaults, which are then
        /// overwritten here.
        /// </summary>
        public StringPair(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public StringPair(StringPair copy)
        {
            Key = copy.Key;
            Value = copy.Value;
        }

        /// <summary>
        /// Any object that is not a StringPair becomes null through `as`, so the result is 1.
        /// </summary>
        public int CompareTo(object other)
        {
            return CompareTo(other as StringPair);
        }

        public int CompareTo(StringPair other)
        {
            var result = 0;

            // A null other sorts before this pair.
            if(other == null)
            {
                result = 1;
            }
            else
            {
                // string.CompareTo uses the current culture's ordering.
                result = Key.CompareTo(other.Key);
                if(result == 0)
                {
                    result = Value.CompareTo(other.Value);
                }
            }

            return result;
        }
    }
}
