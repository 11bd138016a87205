using System;

namespace Our.TableEditor
{
	/// <summary>
	/// Marks a class as one row of a table in the table editor. The label names the row column,
	/// the count keyword names the value that gives the number of rows.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class RowDataAttribute : Attribute
	{
		const	string	TAG			= "RowDataAttribute: ";

		public string Label { get; private set; }
		public string CountKeyword { get; private set; }

		public RowDataAttribute(string label = "", string countKeyword = "")
		{
			Label = label;
			CountKeyword = countKeyword;
		}
	}
}
