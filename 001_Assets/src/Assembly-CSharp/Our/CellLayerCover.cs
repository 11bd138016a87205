/*
 * Holds the cover occupiers of one grid cell and decides, for each kind of object that might also
 * go on that cell, whether the cover layer allows it. Every kind is accepted only while no cover
 * is present, and grid actors are always refused.
 */
using UnityEngine;

/*
	Cover layer currently just restricts cells to one occupier of that type
*/

namespace Our
{
	public class CellLayerCover : GridCellLayerBase<Cover>
	{
		private const string TAG	= "CellLayerCover: ";

		public CellLayerCover()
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

		public override bool	CheckPlacement (PowerGeneratorBase supply)
		{
			return IsEmpty();
		}

		public override bool 	CheckPlacement (TrapBase trap)
		{
			return IsEmpty();
		}

		/// <summary>
		/// Returns the earliest added cover, or null when the cell has none.
		/// </summary>
		public Cover GetActiveOccupier()
		{
			return GetFirstOccupier();
		}
	}
}
