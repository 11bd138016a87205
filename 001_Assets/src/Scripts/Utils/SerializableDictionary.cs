/*
 * Dictionary that Unity can serialize. Before serialization its pairs are copied into two parallel
 * lists, which Unity saves. After deserialization the dictionary is rebuilt from those lists and
 * the lists are emptied.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Our {
	[Serializable]
	public class SerializableDictionary<TKey,TValue> : Dictionary<TKey,TValue>, ISerializationCallbackReceiver
	{
		[SerializeField]
		private List<TKey> _KeyList = new List<TKey>();
		
		[SerializeField]
		private List<TValue> _ValueList = new List<TValue>();

		public void OnBeforeSerialize()
		{
			_KeyList.Clear();
			_ValueList.Clear();

			foreach (var kvp in this)
			{
				_KeyList.Add(kvp.Key);
				_ValueList.Add(kvp.Value);
			}
		}
		
		public void OnAfterDeserialize()
		{
			this.Clear();

			// Lists of different lengths throw here, and a repeated key in the lists makes Add
			// throw as well.
			if(_KeyList.Count != _ValueList.Count)
				throw new Exception("SerializableDictionary could not deserialize data correctly. Are both TKey and TValue serializable?");

			for(int i = 0; i < _KeyList.Count; ++i)
				this.Add(_KeyList[i], _ValueList[i]);

			_KeyList.Clear();
			_ValueList.Clear();
		}
	}
}
