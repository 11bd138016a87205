/*
 * Builds a map from data handler type IDs to hashes of their JSON, and keeps a serialized table of
 * such hashes. CreateGameDataHashTable hashes each handler with ComputeHash, skipping null
 * handlers and the PlayerData type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Our
{
	/// <summary>
	/// Game data sync helper class
	/// </summary>
	public class GameDataHashes : ScriptableObject
	{
		private const	string	TAG = "GameDataHashes: ";

		// Types:
		[System.Serializable] public class HashTable : DictionaryList<string, string> { };	// key, hash

		[SerializeField] private HashTable _Hashes = new HashTable();


		public Dictionary<string, string> Hashes
		{
			get { return _Hashes.ToDictionary(); }
		}

		public void UpdateKey(string key, string value)
		{
			// An unknown key is ignored, never added.
			if (_Hashes.ContainsKey(key))
			{
				_Hashes[key] = value;
			}
		}

		public static Dictionary<string, string> CreateGameDataHashTable(GameDataHandlerBase[] handlers)
		{
			var hashes = new Dictionary<string, string>();
			if (handlers == null || handlers.Length == 0) 
			{ 
				// Empty input gives an empty map; only a thrown exception gives null.
				return hashes;
			}

			try
			{
				for (var i = 0; i < handlers.Length; i++)
				{
					if (handlers[i] == null)
					{
						continue;
					}
					// Note:
					// - player_data not included
					if ( handlers[i].GameDataTypeID == "PlayerData" )
					{
						continue;
					}

					// A repeated ID keeps the last handler's hash; a failed ComputeHash stores
					// null.
					hashes[handlers[i].GameDataTypeID] = handlers[i].ComputeHash();
				}

				return hashes;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}
	}
}
