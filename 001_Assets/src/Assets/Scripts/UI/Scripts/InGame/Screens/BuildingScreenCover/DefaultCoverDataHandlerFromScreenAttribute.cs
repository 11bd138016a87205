using System;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Marks a cover data field of a screen component whose default is the cover data of its building screen
	/// (set on the prefab, in the editor).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class DefaultCoverDataHandlerFromScreenAttribute : PropertyAttribute
	{
		public bool _Required;

		public DefaultCoverDataHandlerFromScreenAttribute(bool required)
		{
			_Required = required;
		}
	}
}
