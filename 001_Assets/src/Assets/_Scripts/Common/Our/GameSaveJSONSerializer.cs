/*
 * Keeps save values in a data container, plus a metadata container stamped with a serializer
 * version, and converts the pair to and from JSON or BSON with Json.NET. Loading parses into a
 * fresh instance and rejects it if its version differs from the current one. Only then does it
 * copy that instance over this one, so a failed load leaves existing values unchanged. The value
 * accessors act on the data container; metadata is touched only by the version stamp, reset, clear
 * and copy.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using System.IO;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Opt-in serialization means only the two [JsonProperty] containers are written; the constants
	/// and properties are not.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class GameSaveJSONSerializer
	{
		private const string TAG = "GameSaveJSONSerializer: ";

		private const float _SerializerVersion = 1.0f;

		[JsonProperty]
		private DataContainer _Data = new DataContainer();

		[JsonProperty]
		DataContainer _MetaData = new DataContainer();

		public GameSaveJSONSerializer()
		{
			_MetaData.SetValue<float>("SerializerVersion", _SerializerVersion);
		}

		public float SerializerVersion
		{
			get
			{
				// A missing version, for example after Clear, reads as 1.
				if (_MetaData.HasKey("SerializerVersion"))
				{
					return _MetaData.GetFloat("SerializerVersion", 1f);
				}

				return 1f;
			}
		}

		public DataContainer Data
		{
			get { return _Data; }
		}

		public DataContainer MetaData
		{
			get { return _MetaData; }
		}

		public void CopyDataFrom(GameSaveJSONSerializer otherSerializer)
		{
			otherSerializer.Data.CleanCopyTo(_Data);
			otherSerializer.MetaData.CleanCopyTo(_MetaData);
		}

		public void SetValue<T>(string key, T value)
		{
			_Data.SetValue(key, value);
		}

		public string GetString(string key, string defaultVal)
		{
			return _Data.GetString(key, defaultVal);
		}

		public float GetFloat(string key, float defaultVal)
		{
			return _Data.GetFloat(key, defaultVal);
		}

		public double GetDouble(string key, double defaultVal)
		{
			return _Data.GetDouble(key, defaultVal);
		}

		public long GetInt64(string key, long defaultVal)
		{
			return _Data.GetInt64(key, defaultVal);
		}

		public int GetInt(string key, int defaultVal)
		{
			return _Data.GetInt(key, defaultVal);
		}

		public bool HasKey(string key)
		{
			return _Data.HasKey(key);
		}

		public void DeleteKey(string key)
		{
			_Data.DeleteKey(key);
		}

		public void ResetSavedValuesToDefault()
		{
			// Unlike Clear, this re-stamps the version so later serialization and version checks
			// still see it.
			_Data.Clear();

			_MetaData.Clear();
			_MetaData.SetValue("SerializerVersion", _SerializerVersion);
		}

		public string ToJson()
		{
			string s = JsonConvert.SerializeObject(this, Formatting.Indented);
			return s;
		}

		public JObject ToJObject()
		{
			JObject jObject = JObject.FromObject(this);
			return jObject;
		}

		public byte[] ToBson()
		{
			MemoryStream stream = new MemoryStream();
			using (BsonWriter writer = new BsonWriter(stream))
			{
				JsonSerializer serializer = new JsonSerializer();
				serializer.Serialize(writer, this);

				return stream.ToArray();
			}
		}

		public bool FromJson(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return false;
			}

			try
			{
				GameSaveJSONSerializer workingSerializer = new GameSaveJSONSerializer();
				JsonConvert.PopulateObject(json, workingSerializer);

				if (workingSerializer == null)
				{
					Debug.LogError("GameSaveJSONSerializer: Failed to deserialize from string.");
					return false;
				}

				// Any stored version other than 1.0 is refused with false; a save with no version
				// reads as 1 and passes.
				if (workingSerializer.SerializerVersion != _SerializerVersion)
				{
					Debug.LogError("GameSaveJSONSerializer: Failed to deserialize from string. Version mismatch.");
					return false;
				}

				CopyDataFrom(workingSerializer);
				return true;
			}
			catch (Exception e)
			{
				// Parse or conversion exceptions are logged and turned into a false return instead
				// of propagating.
				Debug.LogError("Failed to deserialize from string. Exception thrown: " + e.Message);
			}

			return false;
		}

		public bool FromBson(byte[] bson)
		{
			if (bson == null || bson.Length == 0)
			{
				return false;
			}

			try
			{
				GameSaveJSONSerializer workingSerializer = new GameSaveJSONSerializer();
				MemoryStream stream = new MemoryStream(bson);
				using (BsonReader reader = new BsonReader(stream))
				{
					JsonSerializer serializer = new JsonSerializer();
					// Unlike FromJson, this deserializes a new object straight from the reader
					// rather than populating one.
					workingSerializer = serializer.Deserialize<GameSaveJSONSerializer>(reader);

					if (workingSerializer == null)
					{
						Debug.LogError("GameSaveJSONSerializer: Failed to deserialize from byte[] buffer.");
						return false;
					}

					if (workingSerializer.SerializerVersion != _SerializerVersion)
					{
						Debug.LogError("GameSaveJSONSerializer: Failed to deserialize from byte[] buffer. Version mismatch.");
						return false;
					}

					CopyDataFrom(workingSerializer);
					return true;
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Failed to deserialize from byte[] buffer. Exception thrown: " + e.Message);
			}

			return false;
		}

		public void Clear()
		{
			_Data.Clear();
			_MetaData.Clear();
		}

		/// <summary>
		/// Counts only data entries; the metadata version stamp is not included.
		/// </summary>
		public int Count()
		{
			return _Data.Count;
		}
	}
}
