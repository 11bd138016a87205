/*
 * Property attribute carrying a float range for a field or property. The constructor orders its
 * arguments, so (5, 1) stores minimum 1 and maximum 5.
 */
using UnityEngine;
using System;

namespace Our {
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class RangeLimitsAttribute : PropertyAttribute {
		const string TAG = "RangeLimitsAttribute: ";
		public float MinValue { get; private set; }
		public float MaxValue { get; private set; }

		public RangeLimitsAttribute(float minValue, float maxValue) {
			MinValue = Mathf.Min(minValue, maxValue);
			MaxValue = Mathf.Max(minValue, maxValue);
		}
	}
}
