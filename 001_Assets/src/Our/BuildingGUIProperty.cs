using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// One property of a building on its current level, as the building screen lists it.
	/// </summary>
	public struct BuildingGUIProperty
	{
		[Serializable]
		public struct Config
		{
			public string _Name;
			public Sprite _Icon;
			[Tooltip("Format of the value, {0} is the value.")]
			public string _ValueFormat;
		}

		public float _Value;
		public Config _Configuration;

		public BuildingGUIProperty(float value, Config configuration)
		{
			_Value = value;
			_Configuration = configuration;
		}

		public string FormatValue()
		{
			return string.Format(string.IsNullOrEmpty(_Configuration._ValueFormat) ? "{0}" : _Configuration._ValueFormat, _Value);
		}
	}
}
