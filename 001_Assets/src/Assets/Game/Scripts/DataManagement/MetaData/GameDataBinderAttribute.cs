using UnityEngine;
using System;

#if UNITY_EDITOR
using UnityEditor;
#endif

/// <summary>
/// GameDataBinderAttribute can be put in custom scripts that will be serialized as part of the GameData object. Filters what data handlers can be bound to data.
/// It is also used by the data editor to find what classes to keep syncronize with local database.
/// Example usage:
///
/// For ScriptableObject children, please create a CustomEditor(class, isEditorForChildClasses = true) to provide syncing functionality to new types.
///
/// [GameDataBinderAttribute(typeof(Sprite))]
/// public string DataType;
/// </summary>
public class GameDataBinderAttribute : PropertyAttribute
{
	public Type _BaseType;

	public GameDataBinderAttribute(System.Type baseType)
	{
		_BaseType = baseType;
	}
}
