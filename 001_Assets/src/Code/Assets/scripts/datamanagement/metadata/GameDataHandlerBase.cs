using UnityEngine;
using Newtonsoft.Json;
using System;

namespace Our
{
	/// <summary>
	/// Very abstact class is derived by basic data container.
	///  - Provides read/write/upload/download functionality.
	///  - Highly scalable approach, therefore it requires every subclass to provide its unique id for identification.
	///  - Must be added to the main db object container.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class GameDataHandlerBase : ScriptableObject
	{
		/// <summary>
		/// Used as the key in the hash table built by GameDataHashes; "PlayerData" is left out
		/// there.
		/// </summary>
		public abstract string GameDataTypeID { get; }

		
		// Game data have no start and destroy methods, data can only be loaded and unloaded.
		#region INITIALIZATION METHODS


		/// <summary>
		/// Loads the game meta data.
		/// </summary>
		public virtual void Initialize()
		{
		}


		public virtual void DeInitialize()
		{
		}

		/// <summary>
		/// Returns false when actual game meta data are currently loaded and ready to be accessed; otherwise returns true.
		/// </summary>
		protected bool IsReinitializing
		{
			get { return GameData.IsReinitializing; }
		}
		#endregion


		public virtual bool ForceSyncFromServer()
		{
			return false;
		}

		#region VIRTUAL METHODS

		public void Serialize()
		{
		}

		public void Deserialize()
		{
		}

		///<summary>
		///Serializes its own json string.
		///</summary>
		public string ToJson(Formatting formatting = Formatting.Indented)
		{
			try
			{
				var json = JsonConvert.SerializeObject(this, Formatting.Indented);
				return json;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}
		
		///<summary>
		///Computes json data hash.
		///</summary>
		public string ComputeHash()
		{
			try
			{
				var json = ToJson(Formatting.None);
				var hash = MD5Hash.Compute(json);

				return hash;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}


		///<summary>
		///Reads the supplied json string to populate the given GameDataHandler instance.
		///</summary>
		public static bool PopulateFromJson(GameDataHandlerBase dataHandler, string json)
		{
			if (dataHandler == null)
			{
				Debug.LogError("Invalid data!");
				return false;
			}
			if ( string.IsNullOrEmpty( json ) )
			{
				Debug.LogError("Invalid json!");
				return false;
			}

			try
			{
				// Replace makes existing lists and objects get replaced rather than appended to or
				// merged.
				JsonSerializerSettings settings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };
				JsonConvert.PopulateObject( json,  dataHandler, settings);
				return true;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return false;
			}
		}
		#endregion
	}
}
