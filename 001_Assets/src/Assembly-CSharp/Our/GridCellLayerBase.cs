/*
 * Keeps a generic list of occupants for one cell layer, limited to MonoBehaviour types. Derived
 * layers supply the placement rules through the seven abstract CheckPlacement overloads, while
 * this base class handles storage. AddOccupier refuses duplicates and RemoveOccupier refuses
 * objects that are not present, and both log a warning. Adding runs no CheckPlacement, so the
 * placement rules apply only where callers check before they add.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
	public abstract class GridCellLayerBase <T> where T : MonoBehaviour 
	{
		private const string TAG	= "GridCellLayerBase: ";

		private List<T> 	_Occupiers;

		// public impementation
		public GridCellLayerBase()
		{
			_Occupiers = new List<T>();
		}

		/// <summary>
		/// Exposes the live list itself, which GridCell reads to gather targets and which the
		/// cover-point layer scans per team.
		/// </summary>
		public List<T> Occupiers { get{ return _Occupiers; } }

		// implemented by derived class
		public abstract bool 	CheckPlacement(Cover cover);
		public abstract bool 	CheckPlacement(CoverPoint coverPoint);
		public abstract bool 	CheckPlacement(Soldier soldier);
		public abstract bool	CheckPlacement(GridActor gridActor);
		public abstract bool 	CheckPlacement(TurretBase turret);
		public abstract bool 	CheckPlacement(PowerGeneratorBase supply);
		public abstract bool 	CheckPlacement(TrapBase trap);

		/// <summary>
		/// Insertion order decides which occupier comes first; the result is null when the layer is
		/// empty.
		/// </summary>
		public T GetFirstOccupier()
		{
			if (!IsEmpty())
				return _Occupiers[0];
			return null;
		}

		public bool IsEmpty()
		{
			if (_Occupiers.Count > 0)
				return false;
			return true;
		}

		public bool AddOccupier(T occupier)
		{
			if (_Occupiers.Contains(occupier))
			{
				Debug.LogWarning (TAG + "Trying to add occupier which is already in list: " + occupier.name);
				return false;
			}
			_Occupiers.Add(occupier);
			return true;
		}

		public bool RemoveOccupier(T occupier)
		{
			if (!_Occupiers.Remove(occupier))
			{
				Debug.LogWarning (TAG + "Trying to remove occupier which doesn't exist: " + occupier.name);
				return false;
			}
			return true;
		}
	}
}
