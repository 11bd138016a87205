using System;

namespace Our.TableEditor
{
	/// <summary>
	/// Marks a field holding the rows (a list of <see cref="RowDataAttribute"/> classes) of a table in the table editor.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class RowDataContainerAttribute : Attribute
	{
	}
}
