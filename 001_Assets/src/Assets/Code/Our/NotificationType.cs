/*
 * Kinds of player notification. Values are implicit, 0 to 5 in order, so reordering changes their
 * numbers.
 */
namespace Our{
	public enum NotificationType
	{
		AllSoldiersHealed,
		AllCoverConstructionsFinished,
		BuildingUpgradeOrConstructionCompleted,
		ScrapYardMissionCompleted,
		ScrapYardResourceIsFull,
		PlayerDidntPlayForSomeTime
	}
}
