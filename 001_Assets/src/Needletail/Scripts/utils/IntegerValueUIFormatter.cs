/*
 * Formats numbers for UI using a serialized format string and a thousands separator. Every
 * overload ends in Format(int, int). Floats are rounded with Mathf.RoundToInt, and the maximum is
 * formatted only when the format contains {1}.
 */
using System;
using UnityEngine;

namespace Our
{
	// Formats integer values or floats with rounded values for UI.
	[Serializable]
	public class IntegerValueUIFormatter
	{
		private const string TAG = "IntegerValueUIFormatter: ";

		public const int NO_MAX_VALUE = 0;

		[SerializeField]
		[Tooltip("String format of value. Use {0} for current value and {1} for maximum value. {1} (maximum value) can be ommited.")]
		private string _Format = "{0}";

		[SerializeField]
		private string _SeparatorBetweenThousands = " ";

		public string Format(int value, int maxValue)
		{
			bool useMaximum = _Format.Contains("{1}");
			string formattedValue = FormatInteger(value);
			string formattedString;
			if (useMaximum)
			{
				string formattedMaxValue = FormatInteger(maxValue);
				formattedString = StringExtensions.Format_(_Format, formattedValue, formattedMaxValue);
			}
			else
			{
				formattedString = StringExtensions.Format_(_Format, formattedValue);
			}
			return formattedString;
		}

		public string Format(float value, float maxValue)
		{
			return Format(Mathf.RoundToInt(value), Mathf.RoundToInt(maxValue));
		}

		/// <summary>
		/// Passes NO_MAX_VALUE, which only shows up in the output if the format contains {1}.
		/// </summary>
		public string Format(int value)
		{
			return Format(value, NO_MAX_VALUE);
		}

		public string Format(float value)
		{
			return Format(Mathf.RoundToInt(value));
		}

		private string FormatInteger(int value)
		{
			string str = value.ToString();
			string formatted;
			if (_SeparatorBetweenThousands.IsEmptyOrNull())
			{
				formatted = str;
			}
			else
			{
				// Splits the digits into groups of three from the right. Example: 1234567 has 7
				// characters, so chunks is 2 and firstChunk is 1, giving 1, 234 and 567, joined
				// with the default separator as 1 234 567. 123 gives no chunks and stays 123.
				int chunks = (str.Length - 1) / 3;
				int firstChunk = str.Length - chunks * 3;
				
				string[] strChunks = new string[chunks + 1];
				strChunks[0] = str.Substring(0, firstChunk);
				for (int i = 0; i < chunks; i++)
				{
					strChunks[i + 1] = str.Substring(i * 3 + firstChunk, 3);
				}
				
				formatted = string.Join(_SeparatorBetweenThousands, strChunks);
			}
			return formatted;
		}
	}
}
