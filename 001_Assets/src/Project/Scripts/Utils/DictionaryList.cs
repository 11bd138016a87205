/*
 * Serializable ordered map. Keys and values live in two parallel lists that Unity serializes, and
 * a Dictionary maps each key to its index in both lists for fast lookups. The Dictionary is not
 * serialized, so OnAfterDeserialize rebuilds it from the key list. Each mutating method keeps the
 * three collections in step, and enumeration yields values only, in list order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Our
{
	[System.Serializable]
	public class DictionaryList<TKey, TValue> : IEnumerable, ISerializationCallbackReceiver
	{
		/// <summary>
		/// Maps each key to its index in _KeyList and _ValueList; the two lists must stay the same
		/// length and order.
		/// </summary>
		private Dictionary<TKey, int> _Dictionary = new Dictionary<TKey, int>();

		[SerializeField] private List<TKey> _KeyList = new List<TKey>();
		[SerializeField] private List<TValue> _ValueList = new List<TValue>();


		//******************************************
		public List<TKey> Keys { get { return _KeyList; } }
		//------------------------------------------
		public List<TValue> Values { get { return _ValueList; } }


		//******************************************
		public void OnBeforeSerialize()
		{ }
		//------------------------------------------
		public void OnAfterDeserialize()
		{
			_Dictionary.Clear();

			for (int ii = 0; ii < _KeyList.Count; ++ii)
            {
				// Keys in the serialized list must be unique, or Dictionary.Add throws here.
				_Dictionary.Add(_KeyList[ii], ii);
            }
		}


		//******************************************
		public int Count { get { return _KeyList.Count; } }
		//------------------------------------------
		public TValue this[TKey key]
		{
			// A missing key throws KeyNotFoundException from the index lookup.
			get { return _ValueList[_Dictionary[key]]; }
			set { _ValueList[_Dictionary[key]] = value; }
		}


		//******************************************
		public bool ContainsKey(TKey key)
		{
			return _Dictionary.ContainsKey(key);
		}
		//------------------------------------------
		public bool EditKey(TKey oldKey, TKey newKey)
		{
			// Fails without change if oldKey is missing or newKey is already used. On success the
			// index, and so the value, stays the same.
			if (_Dictionary.ContainsKey(oldKey) == false || _Dictionary.ContainsKey(newKey))
				return false;

			int index = _Dictionary[oldKey];
			_KeyList[index] = newKey;
			_Dictionary.Remove(oldKey);
			_Dictionary.Add(newKey, index);

			return true;
		}


		//******************************************
		public void Add(TKey key, TValue value)
		{
			// Adding an existing key is ignored, and the stored value is not overwritten.
			if (_Dictionary.ContainsKey(key))
				return;

			_ValueList.Add(value);
			_KeyList.Add(key);
			// The key is new and unique, so IndexOf finds it at the last position, Count-1.
			_Dictionary.Add(key, _KeyList.IndexOf(key));
		}
		//------------------------------------------
		public bool TryGetValue(TKey key, out TValue value)
		{
			if(_Dictionary.ContainsKey(key) == false)
			{
				value = default(TValue);
				return false;
			}

			value = this[key];
			return true;
		}
		//------------------------------------------
		public void Remove(TKey key)
		{
			// A missing key throws. Later entries shift down by one. For example, removing b from
			// keys a, b, c moves c from index 2 to 1, so its stored index is decremented.
			int removedIndex = _Dictionary[key];
			_KeyList.RemoveAt(removedIndex);
			_ValueList.RemoveAt(removedIndex);
			_Dictionary.Remove(key);

			for (int ii = 0; ii < _KeyList.Count; ++ii)
				if (_Dictionary[_KeyList[ii]] > removedIndex)
					_Dictionary[_KeyList[ii]]--;
		}
		//------------------------------------------
		public void Clear()
		{
			_Dictionary.Clear();
			_KeyList.Clear();
			_ValueList.Clear();
		}
		//------------------------------------------
		public Dictionary<TKey, TValue> ToDictionary()
        {
			Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

			for(int ii = 0; ii < _KeyList.Count; ++ii)
            {
				dictionary.Add(_KeyList[ii], _ValueList[ii]);
            }

			return dictionary;
		}


		//******************************************
		public IEnumerator GetEnumerator()
        {
			return _ValueList.GetEnumerator();
		}
	}
}
