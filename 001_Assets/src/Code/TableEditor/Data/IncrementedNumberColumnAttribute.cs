using System;

namespace Our.TableEditor
{
	/// <summary>
	/// A number column the table editor can fill by increments from row to row: the given value is either the
	/// value of the row (Absolute) or what it adds to the previous row (Relative).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class IncrementedNumberColumnAttribute : Attribute
	{
		public enum ValueType
		{
			Absolute,
			Relative
		}

		public ValueType Type { get; private set; }

		public IncrementedNumberColumnAttribute(ValueType type = ValueType.Absolute)
		{
			Type = type;
		}
	}
}
