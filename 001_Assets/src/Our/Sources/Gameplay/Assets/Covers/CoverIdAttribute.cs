using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Custom property drawer with unity's CoverType enum GUI and custom processing.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Field)]
	public class CoverIdAttribute : PropertyAttribute
	{
		private const string TAG = "CoverIdAttribute: ";

		#region Public Constructors
		/// <summary>
		/// Takes no arguments: the attribute carries no data and only marks a field.
		/// </summary>
		public CoverIdAttribute()
		{
		}
		#endregion
	}
}
