using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// One property a building upgrade changes: its value on the previous, the upgraded and the max level.
	/// </summary>
	public struct BuildingUpgradeGUIProperty
	{
		[Serializable]
		public struct Config
		{
			public string _PropertyName;
			public Sprite _Icon;
			public bool _OverrideValueColor;
			public Color _ValueColor;
			[Tooltip("Show the value of the previous level beside the gain.")]
			public bool _DisplayAbsoluteValue;
			[Tooltip("Format of the values, {0} is the value.")]
			public string _ValueFormat;
		}

		public Config _Configuration;
		public float _PreviousLevelBaseValue;
		public float _CurrentLevelBaseValue;
		public float _MaxLevelBaseValue;

		/// <summary>How far the upgraded level is towards the max level, 0 - 100.</summary>
		public float CalcRelativeValue()
		{
			return (_MaxLevelBaseValue > 0f) ? Mathf.Clamp(100f * _CurrentLevelBaseValue / _MaxLevelBaseValue, 0f, 100f) : 0f;
		}

		/// <summary>The gain of the upgrade, "+5".</summary>
		public string FormatPropertyValue()
		{
			return "+" + Format(_CurrentLevelBaseValue - _PreviousLevelBaseValue);
		}

		public string CalcFormatedPreviousAbsoluteValue()
		{
			return Format(_PreviousLevelBaseValue);
		}

		public bool ShouldDisplay()
		{
			return !Mathf.Approximately(_CurrentLevelBaseValue, _PreviousLevelBaseValue);
		}

		private string Format(float value)
		{
			return string.Format(string.IsNullOrEmpty(_Configuration._ValueFormat) ? "{0}" : _Configuration._ValueFormat, value);
		}
	}
}
