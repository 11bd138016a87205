using UnityEngine;

/*
	Cover point layer restricts cells to one occupier per team
*/

namespace Our
{
	public class CellLayerCoverPoint : GridCellLayerBase<CoverPoint>
	{
		private const string TAG	= "CellLayerCoverPoint: ";
		public CellLayerCoverPoint()
		{
		}

		// implementing GridCellLayerBase
		public override bool 	CheckPlacement (Cover cover)
		{
			return IsEmpty();
		}

		// unlike others, cover points are allowed to overlap with others on the cell (but only one per team)		
		public override bool 	CheckPlacement (CoverPoint coverPoint)
		{
			Team coverPointTeam = coverPoint.Team;
			foreach(CoverPoint occupier in Occupiers)
			{
				if (occupier.Team == coverPointTeam)
					return false;
			}
			// An empty layer, or one holding only other teams' cover points, accepts the new
			// point.
			return true;
		}

		// unlike others, cover points are allowed to overlap with others on the cell 
		public override bool 	CheckPlacement (Soldier soldier)
		{
			// Soldiers and traps are accepted whatever cover points the cell holds.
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
			return true;
		}

		/// <summary>
		/// Returns the first cover point owned by the team, or null when that team has none here.
		/// </summary>
		public CoverPoint GetActiveOccupier (Team team)
		{
			foreach (CoverPoint coverPoint in Occupiers)
			{
				if (coverPoint.Team == team)
					return coverPoint;
			}
			return null;
		}
	}
}
