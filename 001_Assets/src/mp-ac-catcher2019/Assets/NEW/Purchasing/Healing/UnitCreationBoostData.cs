/*
 * Serializable boost settings, editable in the inspector and read or written by Json.NET through
 * JsonProperty: a time multiplier in 0–1 and a duration in seconds.
 */
namespace Our
{
	using System;
	using UnityEngine;
	using UnityEngine.Serialization;
	using Newtonsoft.Json;
	using Our.UI;

	[Serializable]
	public class UnitCreationBoostData
	{
		private const string TAG = "UnitCreationBoostData: ";

		/// <summary>
		/// The handler turns this into a shown bonus of (1 - multiplier) * 100, so 0.7 reads as 30.
		/// </summary>
		[SerializeField, Tooltip("Multiplier to be applied on remaining healing time when user watch ad."), Range(0.0f, 1.0f),
			FormerlySerializedAs("_HealingTimeMultiplier"), JsonProperty]
		public float
			_CreationTimeMultiplier = 0.7f;

		[JsonProperty]
		[SerializeField, TimeAttribute(TimeAttribute.ValueType.Seconds)]
		[FormerlySerializedAs("_DurationSecs")]
		public int
			_DurationSecs = 1800;
	}
}
