/*
 * Marks a serialized field with a Unity PropertyAttribute whose only data is a DisplayLabel flag,
 * true by default and set once through a constructor.
 */
using System;
using UnityEngine;

namespace Our
{
[AttributeUsage(AttributeTargets.Field)]
public class AssetReferenceWithCreateButtonAttribute : PropertyAttribute
{
private const string TAG = "AssetReferenceWithCreateButtonAttribute: ";

public AssetReferenceWithCreateButtonAttribute()
{
	DisplayLabel = true;
}

public AssetReferenceWithCreateButtonAttribute(bool displayLabel)
{
	DisplayLabel = displayLabel;
}

public bool DisplayLabel
{
	get;
	private set;
}
}
}
