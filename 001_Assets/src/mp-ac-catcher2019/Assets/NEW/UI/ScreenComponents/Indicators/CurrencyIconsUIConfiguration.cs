/*
 * Holds two count-animation settings, one for currency and one for hard currency, and Get loads
 * them once.
 */
namespace Our.UI
{
	using System;
	using UnityEngine;

	/// <summary>
	/// How fast the GUI counts currency values up or down (status bar, results screen).
	/// </summary>
	public class CurrencyIconsUIConfiguration : ScriptableObject
	{
		private const string TAG = "CurrencyIconsUIConfiguration: ";

		private const string ResourcePath = "GUI/CurrencyIconsUIConfiguration";

		[SerializeField]
		public ValueAnimationConfig _CurrencyValueAnimationConfig = new ValueAnimationConfig();

		[SerializeField]
		public ValueAnimationConfig _HardCurrencyValueAnimationConfig = new ValueAnimationConfig();

		private static CurrencyIconsUIConfiguration _Instance = null;

		public static CurrencyIconsUIConfiguration Get()
		{
			if (_Instance == null)
			{
				// If no asset exists at that Resources path, a fresh instance with the field
				// defaults is made and cached, so loading is not tried again.
				_Instance = Resources.Load<CurrencyIconsUIConfiguration>(ResourcePath);
				if (_Instance == null)
				{
					_Instance = ScriptableObject.CreateInstance<CurrencyIconsUIConfiguration>();
				}
			}
			return _Instance;
		}

		[Serializable]
		public class ValueAnimationConfig
		{
			[Tooltip("Counted values per second before the duration limits apply.")]
			public float _ValuesPerSecond = 100f;

			[Tooltip("Shortest and longest time a value change is animated [s].")]
			public float _MinDuration = 0.5f;
			public float _MaxDuration = 2f;

			/// <summary>Speed [values/s] that animates the given value difference within the duration limits.</summary>
			public float CalculateSpeed(float valueDifference)
			{
				valueDifference = Mathf.Abs(valueDifference);
				// The duration is the difference divided by _ValuesPerSecond, clamped to the
				// limits; with the defaults, 50 gives 0.5 s and 100/s, 1000 gives 10 s clamped to
				// 2 s and 500/s, and 10 gives 0.1 s raised to 0.5 s and 20/s.
				return valueDifference / Mathf.Clamp(valueDifference / _ValuesPerSecond, _MinDuration, _MaxDuration);
			}
		}
	}
}
