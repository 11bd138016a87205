/*
 * Formats an integer by choosing a configured entry by minimum value, scaling the value by its
 * multiplier and passing the result to its localised format.
 */
using System;
using System.Collections.Generic;

namespace Our
{
	[Serializable]
	public class NumberFormatterWithMetricPrefix
	{
		const string TAG = "NumberFormatterWithMetricPrefix: ";

		public string Format(int value)
		{
			ConditionedFormat foundFormat = FindFormat(value);
			return foundFormat._Format.Format(value * foundFormat._Multiplier);
		}

		private ConditionedFormat FindFormat(int value)
		{
			// Entry 0 is the fallback whatever its minimum; a later entry replaces the choice only
			// if its format is set and its minimum is both at most the value and above the current
			// choice's. With minimums 0, 1000 and 1000000, value 2500 selects the 1000 entry, and
			// a multiplier of 0.001 there turns it into 2.5.
			ConditionedFormat foundFormat = _Formats.Count > 0 ? _Formats[0] : new ConditionedFormat();
			for (int i = 1; i < _Formats.Count; i++)
			{
				var currentFormat = _Formats[i];
				if (currentFormat._Format != null && currentFormat._MinValue <= value && currentFormat._MinValue > foundFormat._MinValue)
				{
					foundFormat = currentFormat;
				}
			}
			return foundFormat;
		}

		#region Instance Data

		[Serializable]
		private struct ConditionedFormat
		{
			public ConditionedFormat(int minValue, float multiplier, LocalisedString format)
			{
				_MinValue = minValue;
				_Multiplier = multiplier;
				_Format = format;
			}
			
			public int _MinValue;
			public float _Multiplier;
			public LocalisedString _Format;
		}

		[UnityEngine.SerializeField]
		List<ConditionedFormat> _Formats = new List<ConditionedFormat>();

		#endregion
	}
}
