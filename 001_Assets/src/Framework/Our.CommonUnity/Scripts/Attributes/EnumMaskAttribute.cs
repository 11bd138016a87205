/*
 * Attribute that stores the given type, with no check, in the public _EnumType field for code that
 * reads the attribute.
 */
using System;
using UnityEngine;


namespace Our
{
	[AttributeUsage(AttributeTargets.Field)]
	public class EnumMaskAttribute : PropertyAttribute
	{
		private const string TAG = "EnumMaskAttribute: ";


		public System.Type _EnumType;


		//******************************************
		public EnumMaskAttribute(System.Type enumType)
		{
			_EnumType = enumType;
		}
	}
}
