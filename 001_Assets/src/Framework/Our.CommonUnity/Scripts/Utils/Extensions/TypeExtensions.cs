using System;


namespace Our
{
	public static class TypeExtensions
	{
		private const string TAG = "TypeExtensions: ";


		//******************************************
		/// <summary>True when the type is the base type or derives from it.</summary>
		public static bool IsChildOfOrEqual(this Type type, Type baseType)
		{
			return type == baseType || type.IsSubclassOf(baseType);
		}
		//------------------------------------------
		public static bool IsChildOfOrEqual<TBase>(this Type type)
		{
			return IsChildOfOrEqual(type, typeof(TBase));
		}
	}
}
