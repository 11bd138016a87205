/*
 * Key-value save store contract: typed setters and getters with caller defaults, key checks and
 * deletion, reset, and loading or saving a dump by file name.
 */
namespace Our
{
	public interface IGameSave
	{
		void SetValue<T>(string key, T value);

		void SetString(string key, string val);

		void SetFloat(string key, float val);

		void SetDouble(string key, double val);

		/// <summary>
		/// SetInt takes a long value.
		/// </summary>
		void SetInt(string key, long val);

		void ResetSavedValuesToDefault();

		bool LoadGameSaveDump(string filename);

		bool SaveGameSaveDump(string filename);

		string GetString(string key, string defaultVal);

		float GetFloat(string key, float defaultVal);

		double GetDouble(string key, double defaultVal);

		long GetInt64(string key, long defaultVal);

		int GetInt(string key, int defaultVal);

		bool HasKey(string key);

		void DeleteKey(string key);
	}
}
