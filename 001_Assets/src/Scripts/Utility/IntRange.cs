/*
 * Serializable integer range, saved by both Unity and Newtonsoft.Json, with inclusive membership
 * testing and clamping.
 */
using System;
using UnityEngine;


namespace Our
{
	[Serializable]
	public struct IntRange
	{
		private const string TAG = "IntRange: ";
		
		[SerializeField, HideInInspector]
		[Newtonsoft.Json.JsonProperty]
		public int 		_MinValue;
		[SerializeField, HideInInspector]
		[Newtonsoft.Json.JsonProperty]
		public int 		_MaxValue;

		
		public IntRange(int minValue, int maxValue)
		{
			_MinValue = minValue;
			_MaxValue = maxValue;
		}


		public bool IsIn(int value)
		{
			// Both ends count: a range of 1 to 5 contains both 1 and 5.
			return value >= _MinValue && value <= _MaxValue;
		}
		public int Clamp(int value)
		{
			return Mathf.Clamp(value, _MinValue, _MaxValue);
		}
	}
}
