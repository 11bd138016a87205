/*
 * A scene component marking one spot on a cover object where a soldier can stand. Its Team is
 * fixed once in Awake from the point's facing, and the parent Cover is looked up in Start from the
 * transform parent. Occupancy is not stored here: it is read live from the assigned grid cell's
 * soldier layer. Occupy and Leave only check a request and report whether it is allowed; neither
 * changes any state.
 */
using UnityEngine;

namespace Our
{
	public class CoverPoint : MonoBehaviour
	{
		protected const string TAG = "CoverPoint: ";

		protected Cover ParentCover;
		protected GridCell _CurrentCell;
		protected Team _Team;

		public GridCell CurrentCell { get { return _CurrentCell; } set { _CurrentCell = value; } }
		/// <summary>
		/// Occupier dereferences _CurrentCell, so CurrentCell must be assigned before Occupier,
		/// IsOccupied, Occupy, Leave or GetGridIndex is used.
		/// </summary>
		public Soldier Occupier { get { return _CurrentCell.SoldierLayer.GetActiveOccupier(); } }
		public Team Team { get { return _Team; } }

		private void Awake()
		{
			_Team = GetTeam();
		}
		
		void Start()
		{
			ParentCover = transform.parent.GetComponent<Cover>();

			if (ParentCover == null)
			{
				Debug.LogError("CoverPoint: Can't find cover component on parent game object!  " + this.ToString());
			}
		}
		
		
		public Cover GetParentCover()
		{
			return ParentCover;
		}
		
		public void SetParentCover(Cover parentCover)
		{
			ParentCover = parentCover;
		}


		public bool Occupy(Soldier newOccupier)
		{
			if (newOccupier == null)
			{
				Debug.LogError("CoverPoint: Can't set NULL ocupier!" + this.ToString());
				return false;
			}

			// Asking the current occupier to occupy again returns false without logging, unlike
			// the occupied-by-someone-else case below.
			if (Occupier == newOccupier)
			{
				return false;
			}

			if (Occupier != null)
			{
				Debug.LogWarning("CoverPoint: Intentional setting occupier to already occupied cover point?");
				return false;
			}

			return true;
		}

		public bool Leave(Soldier recentOccupier)
		{
			if (recentOccupier == null)
			{
				Debug.LogError("CoverPoint: Occupier is null!");
				return false;
			}

			if (Occupier == null)
			{
				Debug.LogWarning("CoverPoint: Cover point is no longer occupied");
				return false;
			}

			if (recentOccupier != Occupier)
			{
				Debug.LogWarning("CoverPoint: Wrong occupant specified");
				return false;
			}

			return true;
		}

		public bool IsOccupied()
		{
			return Occupier != null;
		}

		public Vector2 GetGridIndex()
		{
			// Cell indices are ints but come back as Vector2 floats, so callers compare them as
			// floats.
			return new Vector2(_CurrentCell.CellIndexX, _CurrentCell.CellIndexY);
		}

		protected Team GetTeam()
		{
			// Friendly when the point's local right axis has a dot product above 0.9 with
			// Globals.FriendlyCoverDirection (about 26 degrees if both are unit length); any other
			// facing, including sideways, gives Enemy.
			if (Vector3.Dot(transform.rotation * Vector3.right, Globals.FriendlyCoverDirection) > 0.9f)
			{
				return global::Team.Friendly;
			}
			else
			{
				return global::Team.Enemy;
			}
		}
	}
}
