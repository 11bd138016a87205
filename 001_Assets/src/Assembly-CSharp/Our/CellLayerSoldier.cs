/*
 * Holds the soldiers on one grid cell and decides whether other objects may join them. Cover,
 * soldiers, turrets and generators need the layer empty, grid actors are always refused, and cover
 * points and traps are always accepted.
 */
using UnityEngine;



namespace Our
{
	public class CellLayerSoldier : GridCellLayerBase<Soldier>
	{
		private const string TAG	= "CellLayerSoldier: ";
		public CellLayerSoldier()
		{
		}

		// implementing GridCellLayerBase
		public override bool 	CheckPlacement (Cover cover)
		{
			return IsEmpty();
		}

		public override bool 	CheckPlacement (CoverPoint coverPoint)
		{
			// Cover points and traps may share a cell with a soldier, so this layer never blocks
			// them.
			return true;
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
			return true;
		}
		public Soldier GetActiveOccupier()
		{
			return GetFirstOccupier();
		}
	}
}
