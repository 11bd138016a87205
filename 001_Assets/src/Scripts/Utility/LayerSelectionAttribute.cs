/*
 * Parameterless marker attribute for fields, carrying no data of its own.
 */
using System;
using UnityEngine;

namespace Our
{
	[AttributeUsage(AttributeTargets.Field)]
	public class LayerSelectionAttribute : PropertyAttribute
	{
		private const string TAG = "LayerSelectionAttribute: ";

		
		public LayerSelectionAttribute()
		{
		}
	}
}
