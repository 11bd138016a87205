using UnityEngine;
using System.IO;
using System.Collections.Generic;
	
namespace Our
{
	/// <summary>
	/// Cloud-backed save. Reads always come from _PlayerData in memory. Setters also queue each
	/// value in _PlayerDataToSend, which a write request sends and then trims. Only one read or
	/// write request runs at a time.
	/// </summary>
	public class QuanolixCloudGameSaveClient : MonoBehaviour, ICloudGameSave, IGameSave
    {
        private const string TAG = "QuanolixCloudGameSaveClient: ";// Used for debug logging.

        // Retry after GCRetCode.GC_SERVER_ERROR. Wait between each retry.
        private const int _MaxRetries = 3;
        private const float _TimeBetweenRetries = 5.0f;

        // Our own save counter. Used to track for conflicting saves.
        public const string _MetaDataSaveCounterKey = "SaveCounter";
        /// <summary>
        /// This starts at 0 until Deserialize loads it from metadata.
        /// </summary>
        private int _SaveCounter;

        // Used to hold the most recent save game values in local memory.
        private GameSaveJSONSerializer _PlayerData = new GameSaveJSONSerializer();

        // Used to queue up values we want to send the server as save game values.
        // BIG GOTCHA!!! Do not use this for save game reads! It might not be up to date!
        private GameSaveJSONSerializer _PlayerDataToSend = new GameSaveJSONSerializer();
        /// <summary>
        /// Snapshot of the last payload handed to a write request. It is null when nothing has been
        /// sent or after a successful write.
        /// </summary>
        private GameSaveJSONSerializer _PlayerDataSent = null;

        private QuanolixCloudSaveRequest _ActiveRequest;
        private OnSerializeSaveDataDelegate _OnSerializeSaveData;

        public QuanolixCloudGameSaveClient()
		{
		}

		#region IGameSave

        public void ResetSavedValuesToDefault()
        {
            _PlayerData.ResetSavedValuesToDefault();
			_PlayerDataToSend.ResetSavedValuesToDefault();
            _PlayerDataSent = null;
            // This also deletes every file in the local save directory.
            DeleteLocalData();
        }

        public void DeleteLocalData()
        {
            string localStorageDirPath =  GetLocalSaveDirectory();
		    FileUtils.Get().DeleteAllFilesInDirectory(localStorageDirPath, false);
        }

        public void SetValue<T>(string key, T value)
        {
            _PlayerData.SetValue(key, value);
            _PlayerDataToSend.SetValue(key, value);
        }

		public void SetString(string key, string val)
		{
            _PlayerData.SetValue(key, val);
            _PlayerDataToSend.SetValue(key, val);
		}

        public void SetFloat(string key, float val)
        {
            _PlayerData.SetValue(key, val);
            _PlayerDataToSend.SetValue(key, val);
        }

        public void SetDouble(string key, double val)
        {
            _PlayerData.SetValue(key, val);
            _PlayerDataToSend.SetValue(key, val);
        }

        public void SetInt(string key, long val)
        {
            _PlayerData.SetValue(key, val);
            _PlayerDataToSend.SetValue(key, val);
        }

        public string GetString(string key, string defaultVal)
        {
            return _PlayerData.GetString(key, defaultVal);
        }

        public float GetFloat(string key, float defaultVal)
        {
            return _PlayerData.GetFloat(key, defaultVal);
        }

        public double GetDouble(string key, double defaultVal)
        {
            return _PlayerData.GetDouble(key, defaultVal);
        }

        public long GetInt64(string key, long defaultVal)
        {
            return _PlayerData.GetInt64(key, defaultVal);
        }

        public int GetInt(string key, int defaultVal)
        {
            return (int)_PlayerData.GetInt64(key, (long)defaultVal);
        }

        public bool HasKey(string key)
        {
            return _PlayerData.HasKey(key);
        }

        public void DeleteKey(string key)
        {
            // Always throws, so callers cannot remove keys from this client.
            throw new System.NotSupportedException();
        }

        public bool LoadGameSaveDump(string filename)
        {
            if (string.IsNullOrEmpty(filename))
                return false;

            string localSavePath = GetLocalSavePath(filename, false);

            // read file and deserialize the save data
            string json;
            if (FileUtils.Get().ReadFile(localSavePath, out json))
            {
                GameSaveJSONSerializer serializedData = new GameSaveJSONSerializer();
                bool success = serializedData.FromJson(json);
                if (success)
                {
                    // Only _PlayerData is replaced. Nothing is queued in _PlayerDataToSend, so
                    // loaded values reach the cloud only when they are set again.
                    _PlayerData = serializedData;
                    return true;
                }
            }

            return false;
        }

        public bool SaveGameSaveDump(string filename)
        {
            // prepare filename for saving
            if (string.IsNullOrEmpty(filename))
                return false;

            string localSavePath = GetLocalSavePath(filename, false);
            string jsonFile = _PlayerData.ToJson();
            Log.PrintAndLog(TAG + "Creating SaveDump in " + localSavePath, Color.magenta);
            return FileUtils.Get().WriteFile(localSavePath, jsonFile, false);
        }

        public void ReadFromCloudStorage(OnReadSaveDataDelegate callback)
        {
            if (callback == null)
                throw new System.Exception(TAG + "ReadFromCloudStorage: Invalid parameter.");

            // Reads and writes share one _ActiveRequest, so each blocks the other, and the caller
            // gets GC_PENDING synchronously.
            if (_ActiveRequest != null && _ActiveRequest.InProgress)
            {
                Debug.LogWarning(TAG + "ReadFromCloudStorage a cloud request is currently in progress.");
                callback(DalviVex.GCRetCode.GC_PENDING, null);
                return;
            }

            _ActiveRequest = new QuanolixCloudSaveReadRequest(callback);
            DalviVex.GCRetCode result = _ActiveRequest.Dispatch();
            // On success the callback arrives later from the request. Here it is called only for
            // dispatch errors.
            if (result != DalviVex.GCRetCode.GC_OK)
            {
                Cloud.Get().GlobalEventHandler(result, false);
                callback(result, null);
            }
        }

        public void SerializeToCloudStorage(OnSerializeSaveDataDelegate callback)
        {
            if (callback == null)
                throw new System.Exception(TAG + "SerializeToCloudStorage: Invalid parameter.");

            if (_ActiveRequest != null && _ActiveRequest.InProgress)
            {
                Debug.LogWarning(TAG + "SerializeToCloudStorage a cloud request is currently in progress.");
                callback(DalviVex.GCRetCode.GC_PENDING);
                return;
            }

            _OnSerializeSaveData = callback;
            // GetDataToWrite runs inside Dispatch and again on every retry, so each attempt bumps
            // the save counter and takes a fresh snapshot.
            _ActiveRequest = new QuanolixCloudSaveWriteRequest(GetDataToWrite, OnSerializeSaveDataInternal);
            DalviVex.GCRetCode result = _ActiveRequest.Dispatch();
            if (result == DalviVex.GCRetCode.GC_HTTP_STATUS_NOT_FOUND)
            {
                // no data has been changed since last send
                Debug.LogWarning(TAG + "SerializeToCloudStorage: No changes since last send! Nothing was sent.");
                callback(DalviVex.GCRetCode.GC_OK);
                return;
            }

            if (result != DalviVex.GCRetCode.GC_OK)
            {
                Cloud.Get().GlobalEventHandler(result, false);
                callback(result);
                return;
            }

            CloudGameMessageQueue.FlushEnqueuedMessages();
        }

        private GameSaveJSONSerializer GetDataToWrite()
        {
            // Returning null makes the write request return GC_HTTP_STATUS_NOT_FOUND, which
            // SerializeToCloudStorage reports as GC_OK.
            if (_PlayerDataToSend.Count() == 0)
                return null;

            // This is a pre-increment. With a counter of 1 from Deserialize the first send writes
            // 2; without Deserialize it writes 1.
            _PlayerDataToSend.MetaData.SetValue(_MetaDataSaveCounterKey, ++_SaveCounter);

            _PlayerDataSent = new GameSaveJSONSerializer();
            _PlayerDataSent.CopyDataFrom(_PlayerDataToSend); // remember what we were trying to send in case we want to deffer to the server copy
            return _PlayerDataSent;
        }

        private void OnSerializeSaveDataInternal(DalviVex.GCRetCode result)
        {
            if (result == DalviVex.GCRetCode.GC_OK)
            {
                // On failure the queue is left whole, so every value is sent again next time.
                PrepareDataForNextSend();
                _PlayerDataSent = null;
            }

            _OnSerializeSaveData(result);
        }

        private void PrepareDataForNextSend()
        {
            if (_PlayerDataSent == null)
                return;

            // clean up sent data
            foreach (KeyValuePair<string, object> item in _PlayerDataSent.Data)
            {
                // An entry is removed only if the queued value is still the same object that was
                // sent. Values set again during the write stay queued for the next send.
                if (_PlayerDataToSend.HasKey(item.Key) && item.Value == _PlayerDataToSend.Data[item.Key])
                    _PlayerDataToSend.DeleteKey(item.Key);
            }
        }

        public void Deserialize(JsonSaveData data, OnDeserializeSaveDataDelegate callback)
        {
            // Resolve which received dictionary to use for future saves
            CloudSaveGameResolver conflictResolver = new CloudSaveGameResolver(this);
            conflictResolver.Run(data, (DalviVex.GCRetCode result, GameSaveJSONSerializer validData) =>
            {
                if (result == DalviVex.GCRetCode.GC_OK)
                {
                    // ``validData`` contains the data to use.
                    _PlayerData = validData;
                    // This defaults to 1 when the metadata has no counter. On failure _PlayerData
                    // is kept as it was.
                    _SaveCounter = _PlayerData.MetaData.GetInt(_MetaDataSaveCounterKey, 1);
                }

                callback(result);
            });
        }

		#endregion

        #region Helper methods

        private DalviVex.GCRetCode VerifyCloudPrerequisites()
        {
            if (!Cloud.Get().IsInitalised())
                return DalviVex.GCRetCode.GC_UNINITIALISED_ERROR;

            if (!Cloud.Get().IsAuthenticated())
                return DalviVex.GCRetCode.GC_AUTHENTICATION_ERROR;

            return DalviVex.GCRetCode.GC_OK;
        }

        #endregion

        /// <summary>
        /// Get the full file path of the save file on the device.
        /// </summary>
        /// <returns>The local save path.</returns>
        /// <param name="bsonFormat">If set to <c>true</c> is the file in a binary JSON format.</param>
        public string GetLocalSavePath(bool bsonFormat)
        {
            return GetLocalSavePath("sd", bsonFormat);
        }

        /// <summary>
        /// Get the full file path of the save file on the device. Specify the filename without file extension.
        /// </summary>
        /// <returns>The local save path.</returns>
        /// <param name="bsonFormat">If set to <c>true</c> is the file in a binary JSON format.</param>
        private string GetLocalSavePath(string filenameWithoutExtension, bool bsonFormat)
        {
            string localStorageDirPath = GetLocalSaveDirectory();

            string filename = null;
            if (bsonFormat)
            {
                // bson extension
                filename = filenameWithoutExtension + "b.";
            }
            else
            {
                // json extension
                filename = filenameWithoutExtension + ".";
            }

            return localStorageDirPath + filename;
        }

        /// <summary>
        /// Get the full the directory location of the save file on the device.
        /// </summary>
        /// <returns>String of the full path to the directory.</returns>
        private string GetLocalSaveDirectory()
        {
            return Path.Combine(Application.persistentDataPath, "save/");
        }
    }
}
