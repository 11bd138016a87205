/*
 * Static clipboard that reads and writes GUIUtility's non-public static systemCopyBuffer property
 * through reflection. When that property cannot be found, it uses a private in-memory string
 * instead. The PropertyInfo lookup is cached in a static field shared by Store and Load.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Our
{
	public class Clipboard : MonoBehaviour
    {
		private const string TAG = "Clipboard: ";


		private static PropertyInfo _SystemCopyBufferProperty = null;
		private static string _CustomBuffer = string.Empty;


		//******************************************
		private static PropertyInfo GetSystemCopyBufferProperty()
		{
			// A failed lookup leaves the field null, so the reflection lookup repeats on every
			// call.
			if (_SystemCopyBufferProperty == null)
			{
				Type T = typeof(GUIUtility);
				_SystemCopyBufferProperty = T.GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.NonPublic);
			}

			return _SystemCopyBufferProperty;
		}
		//------------------------------------------
		public static void Store(string value)
		{
			PropertyInfo systemCopyBufferPropertyInfo = GetSystemCopyBufferProperty();
			// The fallback string is visible only inside this process.
			if(systemCopyBufferPropertyInfo == null) _CustomBuffer = value;
			else systemCopyBufferPropertyInfo.SetValue(null, value, null);
		}
		//------------------------------------------
		public static string Load()
		{
			string value;
			PropertyInfo systemCopyBufferPropertyInfo = GetSystemCopyBufferProperty();
			if(systemCopyBufferPropertyInfo == null) value = _CustomBuffer;
			else value = (string)systemCopyBufferPropertyInfo.GetValue(null, null);
			return value;
		}
	}
}
