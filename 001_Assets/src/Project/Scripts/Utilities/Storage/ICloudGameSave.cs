namespace Our
{
	/// <summary>A game save that is kept on the cloud server.</summary>
	public interface ICloudGameSave
	{
		void ReadFromCloudStorage(OnReadSaveDataDelegate callback);

		void SerializeToCloudStorage(OnSerializeSaveDataDelegate callback);

		void Deserialize(JsonSaveData data, OnDeserializeSaveDataDelegate callback);
	}
}
