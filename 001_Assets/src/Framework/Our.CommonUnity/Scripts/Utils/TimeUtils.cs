using System;
using UnityEngine;


namespace Our
{
	public static class TimeUtils
	{
		private const string TAG = "TimeUtils: ";

		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		private const long SecondsPerDay = 24 * 60 * 60;


		//******************************************
		/// <summary>Seconds since 1.1.1970 UTC of the time.</summary>
		public static double CalcUnixTimestamp(DateTime time)
		{
			return (time.ToUniversalTime() - UnixEpoch).TotalSeconds;
		}
		//------------------------------------------
		public static double CalcCurrentUnixTimestamp()
		{
			return CalcUnixTimestamp(DateTime.UtcNow);
		}
		//------------------------------------------
		public static DateTime FromUnixTimestamp(long timestamp)
		{
			return UnixEpoch.AddSeconds(timestamp);
		}
		//------------------------------------------
		/// <summary>Timestamp of the last UTC midnight at or before the timestamp.</summary>
		public static long CalcUTCMiddnight(long timestamp)
		{
			return timestamp - timestamp % SecondsPerDay;
		}


		//******************************************
		/// <summary>A duration by its two largest units: "1d 2h", "2h 30m", "5m 10s", "45s".</summary>
		public static string FormatStaticTime(float seconds)
		{
			int total = Mathf.Max(Mathf.RoundToInt(seconds), 0);
			int days = total / 86400, hours = (total / 3600) % 24, minutes = (total / 60) % 60, secs = total % 60;

			if (days > 0)
				return hours > 0 ? string.Format("{0}d {1}h", days, hours) : string.Format("{0}d", days);
			if (hours > 0)
				return minutes > 0 ? string.Format("{0}h {1}m", hours, minutes) : string.Format("{0}h", hours);
			if (minutes > 0)
				return secs > 0 ? string.Format("{0}m {1}s", minutes, secs) : string.Format("{0}m", minutes);
			return string.Format("{0}s", secs);
		}
		//------------------------------------------
		/// <summary>A running countdown: "h:mm:ss", or "m:ss" under an hour; a started second counts whole.</summary>
		public static string FormatDynamicTime(float seconds)
		{
			int total = Mathf.Max(Mathf.CeilToInt(seconds), 0);
			int hours = total / 3600, minutes = (total / 60) % 60, secs = total % 60;

			return hours > 0 ? string.Format("{0}:{1:00}:{2:00}", hours, minutes, secs) : string.Format("{0}:{1:00}", minutes, secs);
		}
	}
}
