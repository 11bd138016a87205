/*
 * Stores game save values in Unity PlayerPrefs and keeps a dictionary that can be exported to, and
 * imported from, a JSON dump under the persistent data path. The typed setters write through to
 * PlayerPrefs. Ints, longs and doubles are stored as text and parsed back by GetInt64 and
 * GetDouble, while floats and strings use PlayerPrefs' own types. LoadGameSaveDump first parses a
 * dump, then wipes PlayerPrefs and replays each entry through the typed setters via SetData.
 * SaveGameSaveDump writes out the dictionary rather than PlayerPrefs, so the dump holds only what
 * SetData or CacheValue put there.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using Our;

namespace Our
{
    public class DefaultGameSaveClient : MonoBehaviour, IGameSave
    {
        private const string TAG = "DefaultGameSave: ";// Used for debug logging.
        /// <summary>
        /// Key-value pairs that SaveGameSaveDump serializes; filled by SetData and, when
        /// AllowKeyCaching is true, by CacheValue.
        /// </summary>
        private Dictionary<string, object> _Records = new Dictionary<string,object>();

        /// <summary>
        /// Returns false, so CacheValue adds nothing and setter calls alone never reach _Records.
        /// </summary>
        private bool AllowKeyCaching { get { return false; } }

        #region IGameSave

        /// <summary>
        /// Wipes every PlayerPrefs key, not only the ones written by this client, and also empties
        /// the dump dictionary.
        /// </summary>
        public void ResetSavedValuesToDefault()
        {
            PlayerPrefs.DeleteAll();
            _Records.Clear();
        }

        /// <summary>
        /// Dispatches on the boxed runtime type: int and long both go to SetInt as a 64-bit value,
        /// float and double go to their own setters, and anything else, such as a bool, is stored
        /// as its Convert.ToString text, so true is saved as "True".
        /// </summary>
        public void SetValue<T>(string key, T value)
        {
            object val = value;
            if (val is int || val is long)
                SetInt(key, System.Convert.ToInt64(val));
            else if (val is float)
                SetFloat(key, (float)val);
            else if (val is double)
                SetDouble(key, (double)val);
            else
                SetString(key, System.Convert.ToString(val));
        }

        public void SetString(string key, string val)
        {
            CacheValue(key, val);
            PlayerPrefs.SetString(key, val);
        }

        public void SetFloat(string key, float val)
        {
            CacheValue(key, val);
            PlayerPrefs.SetFloat(key, val);
        }

        public void SetDouble(string key, double val)
        {
            CacheValue(key, val);
            // Stored as text so that GetDouble can read it back with double.Parse; PlayerPrefs has
            // no double slot.
            PlayerPrefs.SetString(key, val.ToString());
        }

        public void SetInt(string key, long val)
        {
            CacheValue(key, val);
            // Stored as text rather than through PlayerPrefs.SetInt, which holds only 32 bits;
            // GetInt64 parses it back.
            PlayerPrefs.SetString(key, val.ToString());
        }

        public string GetString(string key, string defaultVal)
        {
            return PlayerPrefs.GetString(key, defaultVal);
        }

        public float GetFloat(string key, float defaultVal)
        {
            return PlayerPrefs.GetFloat(key, defaultVal);
        }

        public double GetDouble(string key, double defaultVal)
        {
            double retVal;
            if (!PlayerPrefs.HasKey(key))
                return defaultVal;

            // HasKey only checks that the key exists; if the key holds non-numeric text, such as a
            // value written by SetString, double.Parse throws a FormatException.
            retVal = double.Parse(PlayerPrefs.GetString(key));
            return retVal;
        }

        public long GetInt64(string key, long defaultVal)
        {
            long retVal;
            if (!PlayerPrefs.HasKey(key))
                return defaultVal;

            // Same rule as GetDouble: a key that exists but holds non-numeric text makes
            // long.Parse throw.
            retVal = long.Parse(PlayerPrefs.GetString(key));
            return retVal;
        }

        public int GetInt(string key, int defaultVal)
        {
            // Narrows the 64-bit value with a cast, so a stored value outside the int range does
            // not come back unchanged.
            return (int)GetInt64(key, (long)defaultVal);
        }

        /// <summary>
        /// Mirrors a setter's value into _Records only when AllowKeyCaching is true.
        /// </summary>
        private void CacheValue(string key, object value)
        {
            if (AllowKeyCaching)
            {
                _Records.AddUnique(key, value);
            }
        }

        /// <summary>
        /// Resets the saved values then loads data from save dump.
        /// </summary>
        /// <returns><c>true</c>, if game save dump was loaded, <c>false</c> otherwise.</returns>
        /// <param name="filename">json file that will be loaded.</param>
        public bool LoadGameSaveDump(string filename)
        {
            if (string.IsNullOrEmpty(filename))
                return false;

            // Appends the extension only when it is missing, so "savedump" and "savedump.json"
            // name the same file.
            if (!filename.EndsWith(".json"))
            {
                filename += ".json";
            }

            string savedDataDir = Path.Combine(Application.persistentDataPath, "SaveData/");

            // read file and deserialize the save data
            string json;
            if (FileUtils.Get().ReadFile(savedDataDir + filename, out json))
            {
                GameSaveJSONSerializer serializedData = new GameSaveJSONSerializer();
                bool success = serializedData.FromJson(json);
                if (success)
                {
                    // Existing values are wiped only after the file has been read and parsed, so a
                    // missing or malformed dump leaves the current save untouched.
                    ResetSavedValuesToDefault();
                    SetData(serializedData);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets the save data from external source.
        /// </summary>
        /// <param name="serializer">Valid deserialized structure containing save data.</param>
        private void SetData(GameSaveJSONSerializer serializer)
        {
            foreach (KeyValuePair<string, object> item in serializer.Data)
            {
                // Each entry goes into the dump dictionary before the type check, so an
                // unsupported type is still exported by SaveGameSaveDump even though PlayerPrefs
                // skips it.
                _Records.AddUnique(item.Key, item.Value);

                if (item.Value is int || item.Value is long)
                {
                    SetInt(item.Key, System.Convert.ToInt64(item.Value));
                }
                else if (item.Value is float)
                {
                    SetFloat(item.Key, (float)item.Value);
                }
                else if (item.Value is double)
                {
                    SetDouble(item.Key, (double)item.Value);
                }
                else if (item.Value is string)
                {
                    SetString(item.Key, (string)item.Value);
                }
                else
                {
                    Debug.LogWarning(TAG + "Data type not supported by this client! Key: " + item.Key);
                }
            }
        }

        /// <summary>
        /// Saves current save data to local storage. Filename will be saved with current json format.
        /// </summary>
        /// <returns><c>true</c>, if data is written to json file, <c>false</c> otherwise.</returns>
        /// <param name="filename">Name of the json file that will be saved.</param>
        public bool SaveGameSaveDump(string filename)
        {
            // prepare filename for saving
            if (string.IsNullOrEmpty(filename))
                return false;

            if (!filename.EndsWith(".json"))
                filename += ".json";

            // preapre serialization obj
            GameSaveJSONSerializer serializedData = new GameSaveJSONSerializer();

            // loop through all records and serialize them
            foreach (KeyValuePair<string, object> item in _Records)
            {
                // Only _Records is exported; values that exist only in PlayerPrefs do not appear
                // in the dump.
                serializedData.SetValue(item.Key, item.Value);
            }

            // create json string
            string jsonFile = serializedData.ToJson();

            // write/create json file
            string savedDataDir = Path.Combine(Application.persistentDataPath, "SaveData/");
            Log.PrintAndLog(TAG + "Creating SaveDump in " + savedDataDir, Color.magenta);
            return FileUtils.Get().WriteFile(savedDataDir + filename, jsonFile, false);
        }

        public bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public void DeleteKey(string key)
        {
            // Removes the key from PlayerPrefs only; _Records keeps it, so a later
            // SaveGameSaveDump still exports it.
            PlayerPrefs.DeleteKey(key);
        }

        public bool SerializeToJson(out string json)
        {
            json = string.Empty;
            return false;
        }

        public bool SerializeToLocalStorage(string json)
        {
            return false;
        }

        #endregion
    }
}
