/*
 * Field attribute that carries an interface type; the constructor logs an error for null and a
 * warning for a type that is not an interface, but keeps the value in either case.
 */
using System;
using UnityEngine;

namespace Our
{
	[AttributeUsage(AttributeTargets.Field)]
	public class InterfaceComponentAttribute : PropertyAttribute
	{
		private const string TAG = "InterfaceComponentAttribute: ";


		public Type InterfaceType { get; private set; }


		public InterfaceComponentAttribute(Type interfaceType)
		{
			InterfaceType = interfaceType;

			if (InterfaceType == null) {
				Debug.LogError(TAG + "Interface type is empty!");
			} else if(InterfaceType.IsInterface == false){
				Debug.LogWarning(TAG + "Type {0} is not interface!".Format_(InterfaceType.Name));
			}
		}
	}
}
