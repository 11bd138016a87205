using System;


namespace Our
{
	/// <summary>
	/// Specialized version of the RowDataAttribute for column Level. Has the UpperCase Label since 
	/// it's the name of an Enum in the Data. Uses the Level Count keyword to get the range of the 
	/// row.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class TableEditorRowLevelDataAttribute : Our.TableEditor.RowDataAttribute
	{
		const	string	TAG			= "TableEditorRowLevelDataAttribute: ";

		/// <summary>
		/// Fixed label "Level" with "Level Count" as the keyword giving the row range.
		/// </summary>
		public TableEditorRowLevelDataAttribute()
			: base("Level", "Level Count")
		{}
	}
}
