/*
 * Holds the traps on one grid cell and decides whether other objects may join them. Cover, cover
 * points and soldiers are always accepted, turrets and generators need the layer empty, and grid
 * actors are always refused.
 */
using UnityEngine;

namespace Our
{
	public class CellLayerTrap : GridCellLayerBase<TrapBase>
	{
		private const string TAG	= "CellLayerTrap: ";
		public CellLayerTrap()
		{
		}

		// implementing GridCellLayerBase
		public override bool 	CheckPlacement (Cover cover)
		{
			return true;
		}

		public override bool 	CheckPlacement (CoverPoint coverPoint)
		{
			return true;
		}

		public override bool 	CheckPlacement (Soldier soldier)
		{
			return true;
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
			// Acid lobbers and mud traps may stack on a cell that already holds traps; any other
			// trap needs the trap layer empty.
			if (trap is TrapAcidLobber || trap is TrapMud)
				return true;
			return IsEmpty();
		}

		public TrapBase GetActiveOccupier()
		{
			return GetFirstOccupier();
		}
	}
}
