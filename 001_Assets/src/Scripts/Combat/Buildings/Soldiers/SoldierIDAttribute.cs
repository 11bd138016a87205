/*
 * Unity PropertyAttribute marker for fields, carrying no data of its own.
 */
using System;
using UnityEngine;


namespace Our
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SoldierIdAttribute : PropertyAttribute
	{
		private const string TAG = "SoldierIdAttribute: ";

		public SoldierIdAttribute()
		{

		}
	}
}
