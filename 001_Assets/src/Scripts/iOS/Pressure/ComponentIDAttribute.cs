using UnityEngine;
using System;

/// <summary>
/// Base of the attributes which mark a string field as the ID of a component found under the owner's game object.
/// </summary>
public class ComponentIDAttribute : PropertyAttribute
{
    [Flags]
    public enum Options
    {
        None = 0,
        OptionOptional = 1,
        OptionReadOnly = 2,
        OptionChildrenOnly = 4,
        OptionAllowEmpty = 8,
    }

    public Options _Options;

    // Missing component is not reported as an error
    public bool IsOptional { get { return (_Options & Options.OptionOptional) != 0; } }

    // ID may be left empty - nothing is registered then
    public bool allowEmpty
    {
        get { return (_Options & Options.OptionAllowEmpty) != 0; }
        set { _Options = value ? (_Options | Options.OptionAllowEmpty) : (_Options & ~Options.OptionAllowEmpty); }
    }

    // The owner's own game object is not searched, only its children
    public bool AllowedInChildrenOnly { get { return (_Options & Options.OptionChildrenOnly) != 0; } }
}
