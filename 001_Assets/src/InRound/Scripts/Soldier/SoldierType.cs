/*
 * Kinds of soldier, with None as the zero default.
 */
namespace Our
{
	public enum SoldierType
	{
		None,
		Machinegunner
	}
}
