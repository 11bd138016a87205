using System;

namespace Our.TableEditor
{
	/// <summary>
	/// Shows the fields of a nested value as columns of their own in the table editor.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class ExpandColumnAttribute : Attribute
	{
	}
}
