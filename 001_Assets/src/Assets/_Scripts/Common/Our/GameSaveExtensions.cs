/*
 * Extension overloads on IGameSave that omit the default argument and supply fixed sentinels: "NOT
 * SET" for strings and -1 for every numeric type.
 */
namespace Our
{
	public static class GameSaveExtensions
	{
		private const string TAG = "GameSaveExtensions: ";

		private const string _DefaultStringVal = "NOT SET";
		private const float _DefaultFloatVal = -1f;
		private const double _DefaultDoubleVal = -1;
		/// <summary>
		/// Because -1 is the sentinel, a stored -1 can't be told apart from a missing key; call
		/// HasKey when that matters.
		/// </summary>
		private const int _DefaultIntVal = -1;
		private const long _DefaultLongVal = -1;

		/// <summary>
		/// Returns the value of a key with a default "NOT SET" value
		/// </summary>
		public static string GetString(this IGameSave gameSave, string key)
		{
			return gameSave.GetString(key, _DefaultStringVal);
		}

		public static float GetFloat(this IGameSave gameSave, string key)
		{
			return gameSave.GetFloat(key, _DefaultFloatVal);
		}

		public static double GetDouble(this IGameSave gameSave, string key)
		{
			return gameSave.GetDouble(key, _DefaultDoubleVal);
		}

		public static int GetInt(this IGameSave gameSave, string key)
		{
			return gameSave.GetInt(key, _DefaultIntVal);
		}

		public static long GetInt64(this IGameSave gameSave, string key)
		{
			return gameSave.GetInt64(key, _DefaultLongVal);
		}
	}
}
