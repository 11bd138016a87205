/*
 * Unity serializes enum fields by their integer value, so inserting or reordering members changes
 * which type existing AchievementMap entries refer to.
 */
namespace Our
{
	public enum AchievementType
	{
		Explorer,
		MarcoPolo,
		PowerOutage,
		EMP,
		DemolitionDerby,
		TotalAnnihilation,
		JuniorMechanic,
		MasterEngineer,
		FieldMedic,
		RescueOperation,
		NoTimeToWaste,
		OperationConqueror,
		TreasureKeeper,
		MasterOfArms,
		Domination,
		PennyPicker,
		LootHoarder,
		ScrapCollector,
		JunkyardDiver,
		Warmonger
	}
}
