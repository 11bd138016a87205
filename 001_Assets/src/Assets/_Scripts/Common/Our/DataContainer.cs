/*
 * A string-keyed dictionary of boxed values whose typed getters convert whatever was stored with
 * System.Convert, falling back to the caller's default only when the key is absent.
 */
using System;
using System.Collections.Generic;

namespace Our
{
	public class DataContainer : Dictionary<string, object>
	{
		public void SetValue<T>(string key, T value)
		{
			// Adds or replaces, so a later write under the same key wins.
			if (this.ContainsKey(key))
			{
				this[key] = value;
			}
			else
			{
				this.Add(key, value);
			}
		}

		public string GetString(string key, string defaultVal)
		{
			if (this.ContainsKey(key))
			{
				object value = this[key];
				return Convert.ToString(value);
			}

			return defaultVal;
		}

		public float GetFloat(string key, float defaultVal)
		{
			if (this.ContainsKey(key))
			{
				object value = this[key];
				return (float) Convert.ToDouble(value);
			}

			return defaultVal;
		}

		public double GetDouble(string key, double defaultVal)
		{
			if (this.ContainsKey(key))
			{
				object value = this[key];
				return Convert.ToDouble(value);
			}

			return defaultVal;
		}

		public long GetInt64(string key, long defaultVal)
		{
			if (this.ContainsKey(key))
			{
				object value = this[key];
				return Convert.ToInt64(value);
			}

			return defaultVal;
		}

		public int GetInt(string key, int defaultVal)
		{
			if (this.ContainsKey(key))
			{
				object value = this[key];
				// Conversion rounds rather than truncates, so a stored 2.7 reads back as 3; a
				// value that can't convert throws.
				return Convert.ToInt32(value);
			}

			return defaultVal;
		}

		public bool HasKey(string key)
		{
			return this.ContainsKey(key);
		}

		public void DeleteKey(string key)
		{
			this.Remove(key);
		}
	}
}
