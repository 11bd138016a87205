using UnityEngine;

namespace Our
{
	/// <summary>
	/// Marks a string field as a localisation key (the inspector offers the keys of the language files).
	/// </summary>
	public class LocalisedStringAttribute : PropertyAttribute
	{
	}
}
