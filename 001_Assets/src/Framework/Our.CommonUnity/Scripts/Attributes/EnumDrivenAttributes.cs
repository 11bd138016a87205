/*
 * Attribute that tags a field with an enum type. The constructor logs an error for a null type or
 * a non-enum type, and it resets a non-enum type to null so that enumType holds either an enum or
 * null.
 */
using System;
using UnityEngine;


namespace Our
{
	[AttributeUsage(AttributeTargets.Field)]
	public class EnumBasedArrayAttribute : PropertyAttribute
	{
		private const string TAG = "EnumBasedArrayAttribute: ";

		public Type enumType { get; private set; }


		//******************************************
		public EnumBasedArrayAttribute(Type enumType)
		{
			this.enumType = enumType;

			if (this.enumType == null)
			{
				Debug.LogError(TAG + "Enumenator type is empty!");
				return;
			}

			if (!this.enumType.IsEnum)
			{
				Debug.LogError(TAG + "Given type is not an enumenator!");
				this.enumType = null;
				return;
			}
		}
	}
}
