using System;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Marks a soldier data field of a screen component whose default is the soldier data of its building screen
	/// (set on the prefab, in the editor).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class DefaultSoldierDataHandlerFromScreenAttribute : PropertyAttribute
	{
		public bool _Required;

		public DefaultSoldierDataHandlerFromScreenAttribute(bool required)
		{
			_Required = required;
		}
	}
}
