/*
 * Turns a number of seconds into text by substituting placeholders such as {h} or {m:00} in a
 * format string. The instance path first chooses a localised format: the first matching
 * total-seconds range in _TimeConditionFormats, then the first matching zero/non-zero pattern in
 * _NonZeroConditionFormats, then _DefaultFormat. The static FormatFromString and
 * FormatFromLocString paths skip that choice and use the given string directly. Values come from
 * TimeValues, which splits the total into wrapped parts and running totals.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace Our
{
	[System.Serializable]
	public class TimeFormatter
	{
		private const string TAG = "TimeFormatter: ";
		/// <summary>
		/// Group 1 is the single key letter. Group 2 is the optional part starting with the colon,
		/// for example ":00", and it is copied into the composite format built in GetValue.
		/// </summary>
		private const string _RegexPattern = @"\{([dhmsDHMS])(\:[a-zA-Z0-9]+)?\}";	// 0 - KEY (d-days,h-hours,m-minutes,s-seconds), 1 - .NET format

		[UnityEngine.SerializeField]
		[UnityEngine.Serialization.FormerlySerializedAs( "_Subformats" )]
		private System.Collections.Generic.List<TimeConditionFormat> _TimeConditionFormats =	new System.Collections.Generic.List<TimeFormatter.TimeConditionFormat>();

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<NonZeroConditionFormat>	_NonZeroConditionFormats = new System.Collections.Generic.List<TimeFormatter.NonZeroConditionFormat>();

		[UnityEngine.SerializeField]
		[UnityEngine.Serialization.FormerlySerializedAs( "_Format" )]
		private LocalisedString _DefaultFormat = new LocalisedString();

		[HideInInspector]
		[UnityEngine.SerializeField]
		private LocalisedString _FormatUnderHour = new LocalisedString();
		[UnityEngine.SerializeField]
		[HideInInspector]
		private LocalisedString _FormatUnderDay = new LocalisedString();

		public TimeFormatter() {}
		
		/// <summary>
		/// The over-hour text serves as both the under-day format and the default, so totals of a
		/// day or more also use it.
		/// </summary>
		public TimeFormatter(string formatUnderHour, string formatOverHour) 
		{
			_FormatUnderHour = new LocalisedString(formatUnderHour);
			_FormatUnderDay = new LocalisedString(formatOverHour);
			_DefaultFormat = new LocalisedString(formatOverHour);

			this.UpdateFormat();
		}
		
		public TimeFormatter(string formatUnderHour, string formatUnderDay, string formatOverDay) 
		{
			_FormatUnderHour = new LocalisedString(formatUnderHour);
			_FormatUnderDay = new LocalisedString(formatUnderDay);
			_DefaultFormat = new LocalisedString(formatOverDay);

			this.UpdateFormat();
		}
		
		/// <param name="locString">Localization key</param>
		public static string FormatFromLocString(string locString, int seconds) 
		{
			// Takes a localisation key, resolves it to its raw string, then formats it the same
			// way as FormatFromString.
			return TimeFormatter.FormatFromString(Localisation.Get().GetRawString(locString), seconds);
		}

		public static string FormatFromLocString(string locString, float seconds) 
		{
			return FormatFromLocString(locString, Mathf.RoundToInt(seconds));
		}

		public static string FormatFromString(string format, int seconds)
		{
			TimeValues timeValues = new TimeValues(seconds); 
			return Regex.Replace(
				format, 
				TimeFormatter._RegexPattern, 
				(match) => { return TimeFormatter.GetValue(match, timeValues); }
			);		
		}

		public static string FormatFromString(string format, float seconds)
		{
			return FormatFromString(format, Mathf.RoundToInt(seconds));		
		}
		
		/// <summary>
		/// Moves the hidden legacy fields into _TimeConditionFormats as inclusive ranges 0–3599 s
		/// and 3600–86399 s, then replaces them with empty strings so later calls add nothing
		/// again. Returns true only when something was moved.
		/// </summary>
		public bool UpdateFormat()
		{
			bool updated = false;

			if (_FormatUnderHour.IsEmpty == false) {
				_TimeConditionFormats.Add(new TimeConditionFormat(0, 3599, _FormatUnderHour));
				_FormatUnderHour = new LocalisedString();
				updated = true;
			}
			if (_FormatUnderDay.IsEmpty == false)	{
				_TimeConditionFormats.Add(new TimeConditionFormat(3600, 86399, _FormatUnderDay));
				_FormatUnderDay = new LocalisedString();
				updated = true;
			}
			
			return updated;
		}

		LocalisedString GetFormat(TimeValues timeValues)
		{
			// if there were any old styles, update the format
			UpdateFormat();

			LocalisedString format = null;

			// evaluate items until one passes
			for (int i = 0; ( format == null || format.IsEmpty ) && i < _TimeConditionFormats.Count ; ++i)
			{
				TimeConditionFormat timeStyleFormat = _TimeConditionFormats[i];
				if ( timeStyleFormat.CheckCondition( timeValues ) )
				{
					format = _TimeConditionFormats[i]._Format;
				}
			}
			// evaluate items until one passes
			for (int i = 0; ( format == null || format.IsEmpty ) && i < _NonZeroConditionFormats.Count ; ++i)
			{
				NonZeroConditionFormat nonZeroFormat = _NonZeroConditionFormats[i];

				if ( nonZeroFormat.CheckCondition( timeValues ) )
				{
					format = _NonZeroConditionFormats[i]._Format;
				}
			}

			// if none passed, fallback on default
			if ( format == null || format.IsEmpty )
			{
				format = _DefaultFormat;
			}

			return format;
		}

		public string Format(int seconds) 
		{
			TimeValues timeValues = new TimeValues(seconds);

			LocalisedString format = GetFormat(timeValues);

			// An empty chosen format, including an empty default, produces string.Empty rather
			// than a template with unfilled placeholders.
			if ( format.IsEmpty == false )
			{
				return Regex.Replace(
					format.TranslatedRawString, 
					TimeFormatter._RegexPattern, 
					(match) => { return TimeFormatter.GetValue(match, timeValues); }
				);		
			}
			return string.Empty;
		}
		
		public string Format(float seconds) 
		{
			return this.Format(Mathf.RoundToInt(seconds));
		}
		
		/// <summary>
		/// Lowercase keys take the wrapped part (seconds 0–59) and uppercase keys take the running
		/// total. The text becomes "{0" + suffix + "}", for example "{0:00}" for {m:00}, which is
		/// filled with the value through Format_.
		/// </summary>
		private static string GetValue(Match match, TimeValues timeValues) 
		{
			string key = match.Groups[1].Value;
			int value = 0; 
			switch(key[0]) 
			{
				case 's': value = timeValues._Seconds; break;
				case 'S': value = timeValues._TotalSeconds; break;
				
				case 'm': value = timeValues._Minutes; break;
				case 'M': value = timeValues._TotalMinutes; break;

				case 'h': value = timeValues._Hours; break;
				case 'H': value = timeValues._TotalHours; break;

				case 'd': value = timeValues._Days; break;
				case 'D': value = timeValues._TotalDays; break;
			}
			
			string format = match.Groups.Count <= 2? 
				string.Empty 
				: match.Groups[2].Value;

			return ("{0" + format + "}").Format_(value);
		}
		
		[System.Serializable]
		private struct TimeConditionFormat 
		{
			[UnityEngine.SerializeField]
			[Time( TimeAttribute.ValueType.Seconds )]
			public int _MinTime;
			[UnityEngine.SerializeField]
			[Time( TimeAttribute.ValueType.Seconds )]
			public int _MaxTime;
			[UnityEngine.SerializeField]
			public LocalisedString _Format;

			public TimeConditionFormat( int minTime, int maxTime, LocalisedString format ) 
			{
				_MinTime = minTime;
				_MaxTime = maxTime;
				_Format = format;
			}

			/// <summary>
			/// Both bounds are inclusive and are compared with the total seconds.
			/// </summary>
			public bool CheckCondition( TimeValues values )
			{
				return values._TotalSeconds >= this._MinTime && values._TotalSeconds <= this._MaxTime; 
			}
		}

		[System.Serializable]
		struct NonZeroConditionFormat
		{
			enum Condition { Irrelevant, Zero, NonZero }

			[UnityEngine.SerializeField]
			Condition	_SecondsCondition;
			[UnityEngine.SerializeField]
			Condition	_MinutesCondition;
			[UnityEngine.SerializeField]
			Condition	_HoursCondition;
			[UnityEngine.SerializeField]
			Condition	_DaysCondition;

			[UnityEngine.SerializeField]
			public LocalisedString	_Format;

			public bool CheckCondition( TimeValues values )
			{
				// Every one of the four parts must satisfy its condition, and Irrelevant always
				// passes. For example, Seconds=Zero with Minutes=NonZero matches 120 s (0 s, 2
				// min) but not 125 s. Days here is the total day count, since it is never wrapped.
				return CheckCondition( _SecondsCondition, values._Seconds ) && CheckCondition( _MinutesCondition, values._Minutes ) && CheckCondition( _HoursCondition, values._Hours ) && CheckCondition( _DaysCondition, values._Days );
			}

			bool CheckCondition( Condition condition, int value )
			{
				return (condition == Condition.Irrelevant) || ( condition == Condition.Zero && value == 0 ) || ( condition == Condition.NonZero && value != 0 );
			}
		}


		struct TimeValues
		{
			public int				_Seconds;
			public int				_Minutes;
			public int				_Hours;
			public int				_Days;
			public int				_TotalSeconds;
			public int				_TotalMinutes;
			public int				_TotalHours;
			public int				_TotalDays;
			
			public TimeValues(int totalSeconds) : this()
			{
				this.Calc(totalSeconds);
			}

			/// <summary>
			/// Example: 90061 gives totals of 1501 minutes, 25 hours and 1 day, and parts of 1 s, 1
			/// min, 1 h and 1 day. Because C# integer division and % truncate toward zero, a
			/// negative input gives negative parts.
			/// </summary>
			public void Calc(int totalSeconds)
			{
				this._TotalSeconds = totalSeconds;
				this._TotalMinutes = this._TotalSeconds / 60;
				this._TotalHours = this._TotalMinutes / 60;
				this._TotalDays = this._TotalHours / 24;
	
				this._Seconds = this._TotalSeconds % 60;
				this._Minutes = this._TotalMinutes % 60;
				this._Hours = this._TotalHours % 24;
				this._Days = this._TotalDays;

			}
		}
	}
}
