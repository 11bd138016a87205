using UnityEngine;
using System;

namespace Our {
	/// <summary>
	/// Marks a number field as a time stored in the given unit; the inspector shows it between the min and max units.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class TimeAttribute : PropertyAttribute {
		const string TAG = "TimeAttribute: ";

		public const int kSecondsPerMinute = 60;
		public const int kMinutesPerHour = 60;

		public enum ValueType {
			Seconds,
			Minutes,
			Hours
		}

		public ValueType StoredUnit { get; private set; }
		public ValueType MinUnit { get; private set; }
		public ValueType MaxUnit { get; private set; }

		public TimeAttribute(ValueType storedUnit)
			: this(storedUnit, ValueType.Seconds, ValueType.Hours) {
		}

		public TimeAttribute(ValueType storedUnit, ValueType minUnit, ValueType maxUnit) {
			StoredUnit = storedUnit;
			MinUnit = minUnit;
			MaxUnit = maxUnit;
		}
	}
}
