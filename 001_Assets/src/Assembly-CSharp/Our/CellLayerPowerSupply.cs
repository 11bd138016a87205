/*
 * Holds the power generators on one grid cell and decides, for each kind of object that might also
 * go on that cell, whether this layer allows it. Every kind is accepted only while the layer is
 * empty, and grid actors are always refused.
 */
using UnityEngine;

/*
	Power supply layer restricts cells to one occupier
*/
namespace Our
{
	public class CellLayerPowerSupply : GridCellLayerBase<PowerGeneratorBase>
	{
		private const string TAG	= "CellLayerPowerSupply: ";
		public CellLayerPowerSupply()
		{
		}

		// implementing GridCellLayerBase
		public override bool 	CheckPlacement (Cover cover)
		{
			return IsEmpty();
		}

		public override bool 	CheckPlacement (CoverPoint coverPoint)
		{
			return IsEmpty();
		}

		public override bool 	CheckPlacement (Soldier soldier)
		{
			return IsEmpty();
		}

		public override bool	CheckPlacement (GridActor gridActor)
		{
			return false;
		}

		public override bool 	CheckPlacement (TurretBase turret)
		{
			return IsEmpty();
		}

		/// <summary>
		/// A second generator is refused while one is present.
		/// </summary>
		public override bool	CheckPlacement (PowerGeneratorBase supply)
		{
			return IsEmpty();
		}

		public override bool 	CheckPlacement (TrapBase trap)
		{
			return IsEmpty();
		}
		/// <summary>
		/// Returns the earliest added generator, or null when the cell has none.
		/// </summary>
		public PowerGeneratorBase GetActiveOccupier()
		{
			return GetFirstOccupier();
		}
	}
}
