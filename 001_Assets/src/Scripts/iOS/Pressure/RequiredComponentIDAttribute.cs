using UnityEngine;
using System;

/// <summary>
/// Attribute that will show text field with caption instead of a object reference.
/// This is useful when the component reference is expected to be set manually or may be not present/set at all.
/// Such textField is snapped to autocomplete information that contains typeName1, ..., typeNameN, customNameN+1, ..., customNameM
/// for easiest choosing and instead of writing the number of collider (for instance), one can write something like "second_box_collider",
/// which may be more readable, if setting for each action choice in game would be set manually.
/// </summary>
public class RequiredComponentIDAttribute : ComponentIDAttribute
{
    // Type of component that was chosen with this attribute - one of the types that this generated string represents
    public Type _RequiredType;

    public bool _AllowEditing;

    /// <summary>
    /// A call with only a type binds here rather than to the overload with defaults, and the two
    /// give the same result.
    /// </summary>
    public RequiredComponentIDAttribute(Type requiredType)
    {
        _RequiredType = requiredType;
        _AllowEditing = false;
    }

    public RequiredComponentIDAttribute(Type requiredType, bool allowInspectorEditing = false, bool canBeNull = false, bool isOptional = false, bool isReadOnly = false, bool allowedInChildrenOnly = false)
    {
        _RequiredType = requiredType;
        _AllowEditing = allowInspectorEditing;
        // canBeNull and isOptional set the same flag, so either one makes the ID optional.
        if (canBeNull || isOptional) _Options |= Options.OptionOptional;
        if (isReadOnly) _Options |= Options.OptionReadOnly;
        if (allowedInChildrenOnly) _Options |= Options.OptionChildrenOnly;
    }

    public RequiredComponentIDAttribute(Type requiredType, Options options)
    {
        _RequiredType = requiredType;
        // Replaces the options outright, where the other overload adds flags.
        _Options = options;
    }
}
