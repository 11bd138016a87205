/*
 * Holds one save payload as either JSON text or BSON bytes, tagged as local or cloud storage.
 */
namespace Our
{
	public class JsonSaveData
	{
		public enum Location
		{
			Local = 0,
			Cloud
		}

		string _Json;
		byte[] _Bson;

		Location _StorageLocation = Location.Cloud;

		public JsonSaveData(byte[] bson, Location location)
		{
			_Bson = bson;
			_StorageLocation = location;
		}

		public JsonSaveData(string json, Location location)
		{
			_Json = json;
			_StorageLocation = location;
		}

		public void ReplaceWith(JsonSaveData newData)
		{
			_Bson = newData._Bson;
			_Json = newData._Json;
			_StorageLocation = newData._StorageLocation;
		}

		public bool IsValid()
		{
			// JSON wins when set: it is validated with JsonHelper and the BSON is ignored;
			// otherwise any non-empty byte array counts as valid.
			if (_Json != null)
			{
				return JsonHelper.ValidateJson(_Json);
			}

			return _Bson != null && _Bson.Length > 0;
		}

		public bool IsBson()
		{
			return _Bson != null;
		}

		public bool IsJson()
		{
			return _Json != null;
		}

		public string Json
		{
			get { return _Json; }
		}

		public byte[] Bson
		{
			get { return _Bson; }
		}

		public Location StorageLocation
		{
			get { return _StorageLocation; }
		}
	}
}
