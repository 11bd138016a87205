namespace Our
{
	public interface IGameSave
	{
		void SetValue<T>(string key, T value);

		string GetString(string key, string defaultVal);

		float GetFloat(string key, float defaultVal);

		double GetDouble(string key, double defaultVal);

		long GetInt64(string key, long defaultVal);

		int GetInt(string key, int defaultVal);

		bool HasKey(string key);

		void DeleteKey(string key);
	}
}
