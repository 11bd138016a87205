using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Range of floats (e.g. intervals).
	/// </summary>
	[Serializable]
	public struct FloatRange
	{
		private const string TAG = "FloatRange: "; // tag for debug messages

		/// <summary>
		/// The same two fields are serialized by Unity, by Json.NET, and by XmlSerializer, where
		/// they appear as Min and Max.
		/// </summary>
		[JsonProperty]
		[SerializeField]
		[HideInInspector]
		[System.Xml.Serialization.XmlElement("Min")]
		public float _MinValue; // minimum value
		
		[HideInInspector]
		[System.Xml.Serialization.XmlElement("Max")]
		[SerializeField]
		[JsonProperty]
		public float _MaxValue; // maximum value

		/// <summary>
		/// Order is not checked; min may be greater than max.
		/// </summary>
		public FloatRange(float minValue, float maxValue)
		{
			_MinValue = minValue;
			_MaxValue = maxValue;
		}
		 
		/// <summary>
		/// Return true if given value is in range.
		/// </summary>
		/// <param name="value">Value to test.</param>
		/// <returns>True if given value is in range.</returns>
		public bool IsIn(float value)
		{
			// Both bounds are inclusive; with min greater than max, or a NaN value, the result is
			// false.
			return ( value >= _MinValue ) && ( value <= _MaxValue );
		}

		/// <summary>
		/// Return random float between minimum and maximum values.
		/// </summary>
		/// <returns>Random float between minimum and maximum values.</returns>
		public float Random()
		{
			// The float overload of Random.Range can return either bound.
			return UnityEngine.Random.Range( _MinValue, _MaxValue );
		}
		
		/// <summary>
		/// Linearly interpolates between a minimum value and a maximum value by factor t.
		/// <para>When t = 0 returns min. When t = 1 returns max. When t = 0.5 returns the midpoint of min and max.</para>
		/// </summary>
		/// <param name="t">Normalized amount of interpolation.
		/// <para>Relative index of the returned value in this range (getting closer to min or max).</para>
		/// </param>
		/// <returns>Result of linear interpolation of value between min and max.</returns>
		public float Lerp(float t)
		{
			// Mathf.Lerp clamps t to 0..1, so the result never leaves the range.
			return Mathf.Lerp( _MinValue, _MaxValue, t );
		}

		/// <summary>
		/// Clamps value to min and max. If value < min returns this._MinValue;
		/// if value > max returns this._MaxValue; otherwise returns original value.
		/// </summary>
		/// <param name="value">Value to clamp.</param>
		/// <returns>Clamped value.</returns>
		public float Clamp(float value)
		{
			return Mathf.Clamp( value, _MinValue, _MaxValue );
		}
	}
}
