/*
 * Holds the turrets on one grid cell and decides whether other objects may join them. While any
 * turret is present, this layer refuses every kind of object, and it refuses grid actors even when
 * empty.
 */
using UnityEngine;

namespace Our
{
	public class CellLayerTurret : GridCellLayerBase<TurretBase>
	{
		private const string TAG	= "CellLayerTurret: ";
		public CellLayerTurret()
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

		public TurretBase GetActiveOccupier()
		{
			return GetFirstOccupier();
		}
	}
}
