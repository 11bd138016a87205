/*
 * String IDs, one per achievement tier, under GPGSIDs. Tiers are mostly suffixed _l1 to _l3, and
 * the class holds no logic. Because these are const, each value is compiled into every caller, so
 * changing one means rebuilding every assembly that uses it. Tiers of one achievement are not
 * always declared together, so a constant is best found by searching its full name rather than its
 * neighbours.
 */
namespace TakeCover
{
	public static class GPGSIDs
	{
		/// <summary>
		/// Scrap collector tiers 1 and 2; tier 3 is declared in the later block.
		/// </summary>
		public const string achievement_scrap_collector_l1 = "YOUR_ACHIEVEMENT_ID_scrap_collector_l1";
		public const string achievement_scrap_collector_l2 = "YOUR_ACHIEVEMENT_ID_scrap_collector_l2";

		/// <summary>
		/// EMP achievement, all three tiers together.
		/// </summary>
		public const string achievement_emp_l1 = "YOUR_ACHIEVEMENT_ID_emp_l1";
		public const string achievement_emp_l2 = "YOUR_ACHIEVEMENT_ID_emp_l2";
		public const string achievement_emp_l3 = "YOUR_ACHIEVEMENT_ID_emp_l3";

		/// <summary>
		/// Only demolition derby tier 3 is here; tiers 1 and 2 come after operation conqueror
		/// further down.
		/// </summary>
		public const string achievement_demolition_derby_l3 = "YOUR_ACHIEVEMENT_ID_demolition_derby_l3";

		/// <summary>
		/// No time to waste, tiers 1 to 3.
		/// </summary>
		public const string achievement_no_time_to_waste_l1 = "YOUR_ACHIEVEMENT_ID_no_time_to_waste_l1";
		public const string achievement_no_time_to_waste_l2 = "YOUR_ACHIEVEMENT_ID_no_time_to_waste_l2";
		public const string achievement_no_time_to_waste_l3 = "YOUR_ACHIEVEMENT_ID_no_time_to_waste_l3";

		/// <summary>
		/// Warmonger, tiers 1 to 3.
		/// </summary>
		public const string achievement_warmonger_l1 = "YOUR_ACHIEVEMENT_ID_warmonger_l1";
		public const string achievement_warmonger_l2 = "YOUR_ACHIEVEMENT_ID_warmonger_l2";
		public const string achievement_warmonger_l3 = "YOUR_ACHIEVEMENT_ID_warmonger_l3";

		/// <summary>
		/// Field medic, tiers 1 to 3.
		/// </summary>
		public const string achievement_field_medic_l1 = "YOUR_ACHIEVEMENT_ID_field_medic_l1";
		public const string achievement_field_medic_l2 = "YOUR_ACHIEVEMENT_ID_field_medic_l2";
		public const string achievement_field_medic_l3 = "YOUR_ACHIEVEMENT_ID_field_medic_l3";

		/// <summary>
		/// Explorer, tiers 1 to 3.
		/// </summary>
		public const string achievement_explorer_l1 = "YOUR_ACHIEVEMENT_ID_explorer_l1";
		public const string achievement_explorer_l2 = "YOUR_ACHIEVEMENT_ID_explorer_l2";
		public const string achievement_explorer_l3 = "YOUR_ACHIEVEMENT_ID_explorer_l3";

		/// <summary>
		/// Defender tier 1 only; tiers 2 and 3 open the later block.
		/// </summary>
		public const string achievement_defender_l1 = "YOUR_ACHIEVEMENT_ID_defender_l1";

		/// <summary>
		/// Loot hoarder, tiers 1 to 3.
		/// </summary>
		public const string achievement_loot_hoarder_l1 = "YOUR_ACHIEVEMENT_ID_loot_hoarder_l1";
		public const string achievement_loot_hoarder_l2 = "YOUR_ACHIEVEMENT_ID_loot_hoarder_l2";
		public const string achievement_loot_hoarder_l3 = "YOUR_ACHIEVEMENT_ID_loot_hoarder_l3";
		
		/// <summary>
		/// Domination, tiers 1 to 3.
		/// </summary>
		public const string achievement_domination_l1 = "YOUR_ACHIEVEMENT_ID_domination_l1";
		public const string achievement_domination_l2 = "YOUR_ACHIEVEMENT_ID_domination_l2";
		public const string achievement_domination_l3 = "YOUR_ACHIEVEMENT_ID_domination_l3";

		/// <summary>
		/// Master engineer, tiers 1 to 3.
		/// </summary>
		public const string achievement_master_engineer_l1 = "YOUR_ACHIEVEMENT_ID_master_engineer_l1";
		public const string achievement_master_engineer_l2 = "YOUR_ACHIEVEMENT_ID_master_engineer_l2";
		public const string achievement_master_engineer_l3 = "YOUR_ACHIEVEMENT_ID_master_engineer_l3";

		/// <summary>
		/// Junior mechanic uses a _level_N suffix instead of _lN, so a search for _l1, _l2 or _l3
		/// misses these three.
		/// </summary>
		public const string achievement_junior_mechanic_level_1 = "YOUR_ACHIEVEMENT_ID_junior_mechanic_level_1";
		public const string achievement_junior_mechanic_level_2 = "YOUR_ACHIEVEMENT_ID_junior_mechanic_level_2";
		public const string achievement_junior_mechanic_level_3 = "YOUR_ACHIEVEMENT_ID_junior_mechanic_level_3";

		/// <summary>
		/// From here on, constants are in mixed order. Some finish tiers begun above: defender,
		/// scrap collector and demolition derby. Others are scattered across this block, such as
		/// junkyard driver and penny picker. Master of arms, treasure keeper, operation conqueror,
		/// power outage and rescue operation appear only here.
		/// </summary>
		public const string achievement_defender_l2 = "YOUR_ACHIEVEMENT_ID_defender_l2";
		public const string achievement_defender_l3 = "YOUR_ACHIEVEMENT_ID_defender_l3";
		/// <summary>
		/// Junkyard driver tier 3 comes first; tier 2 is further down and tier 1 is the last
		/// constant.
		/// </summary>
		public const string achievement_junkyard_driver_l3 = "YOUR_ACHIEVEMENT_ID_junkyard_driver_l3";
		/// <summary>
		/// Penny picker tier 3 here; tiers 1 and 2 follow power outage.
		/// </summary>
		public const string achievement_penny_picker_l3 = "YOUR_ACHIEVEMENT_ID_penny_picker_l3";
		public const string achievement_master_of_arms_l1 = "YOUR_ACHIEVEMENT_ID_master_of_arms_l1";
		public const string achievement_master_of_arms_l2 = "YOUR_ACHIEVEMENT_ID_master_of_arms_l2";
		public const string achievement_master_of_arms_l3 = "YOUR_ACHIEVEMENT_ID_master_of_arms_l3";
		public const string achievement_treasure_keeper_l1 = "YOUR_ACHIEVEMENT_ID_treasure_keeper_l1";
		public const string achievement_treasure_keeper_l2 = "YOUR_ACHIEVEMENT_ID_treasure_keeper_l2";
		public const string achievement_treasure_keeper_l3 = "YOUR_ACHIEVEMENT_ID_treasure_keeper_l3";
		/// <summary>
		/// Completes scrap collector, whose tiers 1 and 2 open the class.
		/// </summary>
		public const string achievement_scrap_collector_l3 = "YOUR_ACHIEVEMENT_ID_scrap_collector_l3";
		public const string achievement_operation_conqueror_l1 = "YOUR_ACHIEVEMENT_ID_operation_conqueror_l1";
		public const string achievement_operation_conqueror_l2 = "YOUR_ACHIEVEMENT_ID_operation_conqueror_l2";
		public const string achievement_operation_conqueror_l3 = "YOUR_ACHIEVEMENT_ID_operation_conqueror_l3";
		/// <summary>
		/// Completes demolition derby, whose tier 3 is declared in the first block.
		/// </summary>
		public const string achievement_demolition_derby_l1 = "YOUR_ACHIEVEMENT_ID_demolition_derby_l1";
		public const string achievement_demolition_derby_l2 = "YOUR_ACHIEVEMENT_ID_demolition_derby_l2";
		public const string achievement_power_outage_l1 = "YOUR_ACHIEVEMENT_ID_power_outage_l1";
		public const string achievement_power_outage_l2 = "YOUR_ACHIEVEMENT_ID_power_outage_l2";
		public const string achievement_power_outage_l3 = "YOUR_ACHIEVEMENT_ID_power_outage_l3";
		public const string achievement_junkyard_driver_l2 = "YOUR_ACHIEVEMENT_ID_junkyard_driver_l2";
		public const string achievement_penny_picker_l1 = "YOUR_ACHIEVEMENT_ID_penny_picker_l1";
		public const string achievement_penny_picker_l2 = "YOUR_ACHIEVEMENT_ID_penny_picker_l2";
		public const string achievement_rescue_operation_l1 = "YOUR_ACHIEVEMENT_ID_rescue_operation_l1";
		public const string achievement_rescue_operation_l2 = "YOUR_ACHIEVEMENT_ID_rescue_operation_l2";
		public const string achievement_rescue_operation_l3 = "YOUR_ACHIEVEMENT_ID_rescue_operation_l3";
		/// <summary>
		/// Last of the junkyard driver tiers, declared after its tiers 3 and 2.
		/// </summary>
		public const string achievement_junkyard_driver_l1 = "YOUR_ACHIEVEMENT_ID_junkyard_driver_l1";
	}
}
