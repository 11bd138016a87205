/*
 * Marker attribute for properties; it has no data of its own, so only its presence matters.
 */
using UnityEngine;
using System;
using Our;


namespace Our { 
	[AttributeUsage(AttributeTargets.Property)] 
	public class SelectComponentAttribute : PropertyAttribute { 
		const string TAG = "SelectComponentAttribute: ";

		public SelectComponentAttribute() { 
		}
	}
}
