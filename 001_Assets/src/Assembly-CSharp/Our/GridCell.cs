/*
 * Represents one cell of a Grid: its indices, its offset from the grid origin, six occupant layers
 * (one per kind of object) and the objects that currently disable it. AddOccupier and
 * RemoveOccupier send each object to the layer that matches its runtime type. Adding or removing a
 * power generator also tells the owning grid to add or remove its power. Each typed CheckPlacement
 * asks all six layers and passes only if every one agrees, while DefaultCheckPlacement is a
 * coarser test of disabled state and occupancy. GetTargettableOccupiers collects the occupiers
 * that implement IDamageReceiver.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
	// Provides generic functionality (shared by other grid cell classes)
	public class GridCell
	{
		private const string TAG 	= "GridCell: ";

		public bool 				RangePreviewActive;
		public float 				RangePreviewBlend;
		/// <summary>
		/// Read by DefaultCheckPlacement, which treats a cell with this flag set as unusable, in
		/// the same way as a cell disabled by actors.
		/// </summary>
		public bool                 DisabledByProgressiveGrid;

		/// <summary>
		/// Hidden, so every cell is built with its owner, indices and offset.
		/// </summary>
		private GridCell()
		{
		}
			
		public GridCell(Grid owner, int cellIndexX, int cellIndexY, Vector3 offset)
		{
			_Owner 					= owner;
			_CellIndexX 			= cellIndexX;
			_CellIndexY 			= cellIndexY;
			_Offset 				= offset;
		}

		/// <summary>
		/// Several instigators can disable the same cell, and the cell stays disabled until each
		/// one has re-enabled it.
		/// </summary>
		public bool 		DisabledByActors { get { return _DisabledBy.Count > 0; } }

		// Property accessors
		public Grid 		Owner { get { return _Owner; } }
		public int 			CellIndexX { get { return _CellIndexX; } }
		public int 			CellIndexY { get { return _CellIndexY; } }
		public Vector3 		Offset { get { return _Offset; } }
		public CellLayerSoldier 		SoldierLayer { get { return _SoldierLayer; } }
		public CellLayerCover 			CoverLayer { get { return _CoverLayer; } }
		public CellLayerCoverPoint 		CoverPointLayer { get { return _CoverPointLayer; } }
		public CellLayerTurret 			TurretLayer { get { return _TurretLayer; } }
		public CellLayerPowerSupply 	PowerSupplyLayer { get { return _PowerSupplyLayer; } }
		public CellLayerTrap 			TrapLayer { get { return _TrapLayer; } }
		public int 						EnergyStrength { get { return _EnergyStrength; } set { _EnergyStrength = value; } }
		

		// returns world pos; uses position of owner
		public Vector3 GetWorldPos()
		{
			return GetWorldPos(_Owner.transform.position);
		}

		/// <summary>
		/// Adds the offset to the given origin; for example, an owner at (10,0,5) with offset
		/// (2,0,3) gives (12,0,8).
		/// </summary>
		public Vector3 GetWorldPos(Vector3 ownerPos)
		{
			return ownerPos + _Offset;
		}

		// NOTE: impelementations for adding AND removing need to be kept in sync!!
		public bool AddOccupier(MonoBehaviour occupier)
		{
			// The first matching type test wins, so an object goes into exactly one layer; an
			// object of an unsupported type is logged and gets false.
			if (occupier is Soldier)
				return _SoldierLayer.AddOccupier((Soldier)occupier);
			else
			if (occupier is Cover)
				return _CoverLayer.AddOccupier((Cover)occupier);
			else
			if (occupier is CoverPoint)
				return _CoverPointLayer.AddOccupier((CoverPoint)occupier);
			else
			if (occupier is TurretBase)
				return _TurretLayer.AddOccupier((TurretBase)occupier);
			else
			if (occupier is PowerGeneratorBase)
			{
				PowerGeneratorBase powerSupply = (PowerGeneratorBase)occupier;
				// Power is spread only when the layer actually accepted the generator, so a
				// repeated add does not apply power twice.
				if (_PowerSupplyLayer.AddOccupier(powerSupply))
				{
					Owner.AddPowerToGridCells(this, powerSupply);
					return true;
				}
				return false;
			}
			else
			if (occupier is TrapBase)
				return _TrapLayer.AddOccupier((TrapBase)occupier);
			else
				Debug.LogWarning (TAG + "Unsupported occupier type: " + occupier.GetType().ToString());
			return false;
		}

		// NOTE: impelementations for adding AND removing need to be kept in sync!!
		public bool RemoveOccupier(MonoBehaviour occupier)
		{
			if (occupier is Soldier)
				return _SoldierLayer.RemoveOccupier((Soldier)occupier);
			else
				if (occupier is Cover)
				return _CoverLayer.RemoveOccupier((Cover)occupier);
			else
				if (occupier is CoverPoint)
				return _CoverPointLayer.RemoveOccupier((CoverPoint)occupier);
			else
				if (occupier is TurretBase)
				return _TurretLayer.RemoveOccupier((TurretBase)occupier);
			else
				if (occupier is PowerGeneratorBase)
			{
				PowerGeneratorBase powerSupply = (PowerGeneratorBase)occupier;
				// Power is withdrawn only if the generator was really in the layer, which matches
				// the condition in AddOccupier.
				if (_PowerSupplyLayer.RemoveOccupier(powerSupply))
				{
					Owner.RemovePowerFromGridCells(this, powerSupply);
					return true;
				}
				return false;
			}
			else
				if (occupier is TrapBase)
				return _TrapLayer.RemoveOccupier((TrapBase)occupier);
			else
				Debug.LogWarning (TAG + "Unsupported occupier type: " + occupier.GetType().ToString());
			return false;
		}

		// disables the cell - so no factions take it
		public bool DisableCell(MonoBehaviour instigator)
		{
			// Each instigator is recorded once; a repeated call returns false and adds no second
			// entry, so one EnableCell from that instigator releases it.
			if (!_DisabledBy.Contains(instigator))
			{
				_DisabledBy.Add (instigator);
				return true;
			}
			return false;
		}

		public bool EnableCell (MonoBehaviour instigator)
		{
			// Returns false if this instigator never disabled the cell.
			return _DisabledBy.Remove (instigator); 
		}

		public bool CheckPlacement(Soldier soldier)
		{
			// Every layer must accept, and && stops at the first refusal. Example: a cell holding
			// only a cover point passes, because the soldier, cover, turret and generator layers
			// are empty and the cover-point and trap layers always accept soldiers.
			if (_SoldierLayer.CheckPlacement(soldier) && 
				_CoverLayer.CheckPlacement(soldier) && 
				_CoverPointLayer.CheckPlacement(soldier) && 
				_TurretLayer.CheckPlacement(soldier) && 
				_PowerSupplyLayer.CheckPlacement(soldier) &&
				_TrapLayer.CheckPlacement(soldier))
				return true;
			return false;
		}

		public bool CheckPlacement(CoverPoint coverPoint)
		{
			// Example: a cover point of a team with none on this cell passes even where a soldier
			// or trap stands, because those layers always accept cover points, provided there is
			// no cover, turret or generator.
			if (_SoldierLayer.CheckPlacement(coverPoint) && 
				_CoverLayer.CheckPlacement(coverPoint) && 
				_CoverPointLayer.CheckPlacement(coverPoint) && 
				_TurretLayer.CheckPlacement(coverPoint) && 
				_PowerSupplyLayer.CheckPlacement(coverPoint) &&
				_TrapLayer.CheckPlacement(coverPoint))
				return true;
			return false;
		}

		public bool CheckPlacement(Cover cover)
		{
			// Cover needs every layer except the trap layer to be empty.
			if (_SoldierLayer.CheckPlacement(cover) && 
				_CoverLayer.CheckPlacement(cover) && 
				_CoverPointLayer.CheckPlacement(cover) && 
				_TurretLayer.CheckPlacement(cover) && 
				_PowerSupplyLayer.CheckPlacement(cover) &&
				_TrapLayer.CheckPlacement(cover))
				return true;
			return false;
		}

		public bool CheckPlacement(TurretBase turret)
		{
			// A turret needs all six layers to be empty, traps and cover points included.
			if (_SoldierLayer.CheckPlacement(turret) && 
				_CoverLayer.CheckPlacement(turret) && 
				_CoverPointLayer.CheckPlacement(turret) && 
				_TurretLayer.CheckPlacement(turret) && 
				_PowerSupplyLayer.CheckPlacement(turret) &&
				_TrapLayer.CheckPlacement(turret))
				return true;
			return false;
		}

		public bool CheckPlacement(PowerGeneratorBase supply)
		{
			// Like a turret, a generator needs all six layers to be empty.
			if (_SoldierLayer.CheckPlacement(supply) && 
				_CoverLayer.CheckPlacement(supply) && 
				_CoverPointLayer.CheckPlacement(supply) && 
				_TurretLayer.CheckPlacement(supply) && 
				_PowerSupplyLayer.CheckPlacement(supply) &&
				_TrapLayer.CheckPlacement(supply))
				return true;
			return false;
		}

		public bool CheckPlacement(TrapBase trap)
		{
			// Example: a mud trap passes on a cell that already holds a soldier and another trap,
			// as long as no cover, cover point under the trap rules, turret or generator blocks
			// it.
			if (_SoldierLayer.CheckPlacement(trap) && 
				_CoverLayer.CheckPlacement(trap) && 
				_CoverPointLayer.CheckPlacement(trap) && 
				_TurretLayer.CheckPlacement(trap) && 
				_PowerSupplyLayer.CheckPlacement(trap) &&
				_TrapLayer.CheckPlacement(trap))
				return true;
			return false;
		}

		// utility function, most stock gridds won't make use of grid cells - but should so overriding their functionality is easier with player grids
		public static bool DefaultCheckPlacement(GridCell cell)
		{
			// This test skips the per-kind layer rules: traps never block here, but any soldier,
			// cover, cover point, turret or generator does.
			if (cell.DisabledByActors || cell.DisabledByProgressiveGrid)
				return false;
			return !(cell.HasSoldier() || cell.HasCover() || cell.HasCoverPoint() || cell.HasTurret() || cell.HasPowerSupply());
		}

		// for quicker API access
		public bool HasSoldier()
		{
			return !_SoldierLayer.IsEmpty();
		}

		public bool HasCover()
		{
			return !_CoverLayer.IsEmpty();
		}

		public bool HasCoverPoint()
		{
			return !_CoverPointLayer.IsEmpty();
		}

		public bool HasTurret()
		{
			return !_TurretLayer.IsEmpty();
		}

		public bool HasPowerSupply()
		{
			return !_PowerSupplyLayer.IsEmpty();
		}

		public bool HasTrap()
		{
			return !_TrapLayer.IsEmpty();
		}

		public bool IsEmpty()
		{
			// Traps are left out, so a cell holding only traps counts as empty.
			return !(HasSoldier() || HasCover() || HasCoverPoint() || HasTurret() || HasPowerSupply());
		}

		public List<MonoBehaviour> GetTargettableOccupiers()
		{
			List<MonoBehaviour> targetableSoldiers = new List<MonoBehaviour>();
			// Results keep this order: soldiers, cover, turrets, generators, then traps. Cover
			// points are never gathered.
			AddDamageReceivers<Soldier>(_SoldierLayer.Occupiers, targetableSoldiers);
			AddDamageReceivers<Cover>(_CoverLayer.Occupiers, targetableSoldiers);
			AddDamageReceivers<TurretBase>(_TurretLayer.Occupiers, targetableSoldiers);
			AddDamageReceivers<PowerGeneratorBase>(_PowerSupplyLayer.Occupiers, targetableSoldiers);
			AddDamageReceivers<TrapBase>(_TrapLayer.Occupiers, targetableSoldiers);
			return targetableSoldiers;
		}

		/// <summary>
		/// Appends only the occupiers that implement IDamageReceiver, keeping their order within
		/// the layer.
		/// </summary>
		private void AddDamageReceivers<T>(List<T> otherArray, List<MonoBehaviour> destination) where T : MonoBehaviour
		{
			foreach (MonoBehaviour occupier in otherArray)
			{
				if (occupier is IDamageReceiver)
					destination.Add(occupier);
			}
		}

		// members 

		// protected members=
		protected int 					_EnergyStrength;

		// grid that owns cell 
		protected Grid 					_Owner;
		protected int 					_CellIndexX;
		protected int 					_CellIndexY;
		protected Vector3 				_Offset = Vector3.zero;
		/// <summary>
		/// Each cell creates and owns its own layer instances.
		/// </summary>
		protected CellLayerSoldier 		_SoldierLayer = new CellLayerSoldier();
		protected CellLayerCover 		_CoverLayer = new CellLayerCover();
		protected CellLayerCoverPoint 	_CoverPointLayer = new CellLayerCoverPoint();
		protected CellLayerTurret 		_TurretLayer = new CellLayerTurret();
		protected CellLayerPowerSupply 	_PowerSupplyLayer = new CellLayerPowerSupply();
		protected CellLayerTrap 		_TrapLayer = new CellLayerTrap();
		/// <summary>
		/// Instigators currently holding this cell disabled; DisableCell adds to it and EnableCell
		/// removes from it.
		/// </summary>
		protected List<MonoBehaviour>	_DisabledBy = new List<MonoBehaviour>();
	}
}
