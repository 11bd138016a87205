/*
 * Keeps the registry of Cover objects in the combat scene through its GameObjectManager base, plus
 * one list of empty cover points per team, and answers queries for where a soldier should take
 * cover. The per-team lists change only through combat scene delegates attached in Start: a cover
 * added to the grid adds its points, a removed cover drops them, and a soldier entering or leaving
 * cover removes or re-adds that point. While a special ability is active, each frame forwards the
 * selection update to every cover. The Find methods read each Cover's own GetEmptyCoverPoints, not
 * the per-team lists.
 */
using UnityEngine;
using System.Collections.Generic;
using Quanolix.Utility;

namespace Our
{
	public class CoverManager : GameObjectManager<Cover, CoverManager>
	{
		List<CoverPoint> _EmptyFriendlyCoverPoints = new List<CoverPoint>();

		List<CoverPoint> _EmptyEnemyCoverPoints = new List<CoverPoint>();

		protected override string TAG() { return "CoverManager: "; }

		/// <summary>
		/// These return the live lists rather than copies, so a caller that edits them changes the
		/// manager's bookkeeping.
		/// </summary>
		public List<CoverPoint> EmptyFriendlyCoverPoints { get { return _EmptyFriendlyCoverPoints; } }
		public List<CoverPoint> EmptyEnemyCoverPoints { get { return _EmptyEnemyCoverPoints; } }

		public List<Cover> AllCovers { get { return ObjectList; } }

		protected override void Awake()
		{
			base.Awake();

			GameObjectTag = "Cover";
		}

		protected override void Start()
		{
			// Handlers are attached before base.Start, so any grid event raised during it is
			// already caught.
			CombatSceneDelegates.Get().GridOnCoverAdded += GridOnCoverAdded;
			CombatSceneDelegates.Get().GridOnCoverRemoved += GridOnCoverRemoved;
			CombatSceneDelegates.Get().SoldierOnEnterCover += SoldierOnEnterCover;
			CombatSceneDelegates.Get().SoldierOnLeaveCover += SoldierOnLeaveCover;

			base.Start();
		}
		
		void Update()
		{
			UpdateSpecialAbilitySelection();
		}

		public void UpdateSpecialAbilitySelection()
		{
			CombatSceneController sceneController = CombatSceneController.Get();
			// The per-cover loop runs only while an ability is active; otherwise Update does
			// nothing else.
			if (sceneController.ActiveSpecialAbility != null)
			{
				foreach (var cover in AllCovers)
				{
					cover.UpdateSpecialAbilitySelection(sceneController);
				}
			}
		}

		//=====================================

		protected override void InitialiseObject(Cover cover)
		{
			GridUtils.PlaceCover(cover, cover.transform.position);
		}

		void GridOnCoverAdded(Cover cover)
		{
			// Points are sorted by their own Team, which CoverPoint derives from its facing.
			for (int i = 0; i < cover.CoverPoints.Length; ++i)
			{
				if (cover.CoverPoints[i].Team == Team.Friendly)
				{
					_EmptyFriendlyCoverPoints.Add(cover.CoverPoints[i]);
				}
				else
				{
					_EmptyEnemyCoverPoints.Add(cover.CoverPoints[i]);
				}
			}
		}

		void GridOnCoverRemoved(Cover cover)
		{
			for (int i = 0; i < cover.CoverPoints.Length; ++i)
			{
				if (cover.CoverPoints[i].Team == Team.Friendly)
				{
					_EmptyFriendlyCoverPoints.Remove(cover.CoverPoints[i]);
				}
				else
				{
					_EmptyEnemyCoverPoints.Remove(cover.CoverPoints[i]);
				}
			}
		}

		void SoldierOnEnterCover(Soldier soldier, Cover cover, CoverPoint coverPoint)
		{
			// The list is picked by the soldier's team, not the point's own Team; List.Remove does
			// nothing if the point is not in that list.
			if (soldier.Team == Team.Friendly)
			{
				_EmptyFriendlyCoverPoints.Remove(coverPoint);
			}
			else
			{
				_EmptyEnemyCoverPoints.Remove(coverPoint);
			}
		}

		void SoldierOnLeaveCover(Soldier soldier, Cover cover, CoverPoint coverPoint)
		{
			if (soldier.Team == Team.Friendly)
			{
				// Add has no duplicate check, so two leave events for the same point put it in the
				// list twice.
				_EmptyFriendlyCoverPoints.Add(coverPoint);
			}
			else
			{
				_EmptyEnemyCoverPoints.Add(coverPoint);
			}
		}

		//=====================================
		//=====================================

		public List<CoverPoint> GetEmptyCoverPoints(Team team)
		{
			// Any team other than Friendly, including None, gets the enemy list.
			if (team == Team.Friendly)
			{
				return _EmptyFriendlyCoverPoints;
			}
			else
			{
				return _EmptyEnemyCoverPoints;
			}
		}

		//=============================================
		//=============================================


		public Cover SpawnCover(GameObject prefab, Vector3 pos, Quaternion rot)
		{
			GameObject coverObject = Object.Instantiate(prefab, pos, rot) as GameObject;
			Cover cover = null;

			if( coverObject != null )
			{
				cover = coverObject.GetComponent<Cover>();

				// A prefab without a Cover component yields null and is not registered.
				if( cover == null )
				{
					Debug.LogError(TAG() + "Unable to spawn a new cover because the Cover componnet was not found at " + prefab.name);
					return null;
				}

				Register(cover);
			}

			return cover;
		}


		public bool DestroyCover(Cover c)
		{
			// Unregistering first drops the cover from ObjectList at once, since Unity's Destroy
			// takes effect only at the end of the frame.
			Unregister(c);
			GameObject.Destroy(c.gameObject);
			return true;
		}


		public CoverPoint FindCover(Soldier instigator)
		{
			// Friendly soldiers look for points whose left axis faces world left and enemies for
			// world right; the moveDirection overload below also limits the search to points
			// ahead.
			if (instigator.GetComponent<Soldier>().Team == Team.Friendly)
			{
				return FindBestCover(instigator, Vector3.left);
			}
			else
			{
				return FindBestCover(instigator, Vector3.right);
			}
		}

		public CoverPoint FindCover(Soldier instigator, Vector3 moveDirection)
		{
			if (instigator.GetComponent<Soldier>().Team == Team.Friendly)
			{
				return FindBestCover(instigator, Vector3.left, moveDirection);
			}
			else
			{
				return FindBestCover(instigator, Vector3.right, moveDirection);
			}
		}

		public CoverPoint FindBestCover(Soldier soldier, Vector3 coverOrientation, Vector3 moveDirection)
		{
			if (ObjectList.Count == 0)
			{
				return null;
			}
			
			// Candidates are empty points within 50 units whose bearing from the soldier has a dot
			// product above 0.9 with moveDirection.
			List<CoverPoint> coverPoints = FindCoverPointsInDirection(soldier.transform.position, 50.0f, moveDirection);
			
			// 1000 works as a cutoff: a point scoring 1000 or more is never chosen and null is
			// returned.
			float bestScore = 1000.0f;
			CoverPoint bestCoverPoint = null;
			
			foreach (CoverPoint coverPoint in coverPoints)
			{
				float distance = Vector3.SqrMagnitude(soldier.transform.position - coverPoint.transform.position);
				Vector3 coverDirection = Vector3.Normalize(coverPoint.transform.rotation * Vector3.left);
				float product = Vector3.Dot(coverDirection, Vector3.Normalize(coverOrientation));
				
				// Points whose left axis is not within a dot product of 0.9 of coverOrientation
				// are skipped.
				if(product < 0.9f)
				{
					continue;
				}
				
				Vector3 difference = Vector3.Normalize(coverPoint.transform.position - soldier.transform.position);
				difference.Normalize();
				const float moveAccuracy = 0.9f;
				const float maxNegativeMoveWeight = 50.0f;
				
				float negativeMoveWeight = Mathf.Max(Vector3.Dot(difference, moveDirection.normalized) - moveAccuracy, 0.0f);
				negativeMoveWeight *= maxNegativeMoveWeight; // scale weight
				
				// Lower is better. A point 5 units straight ahead with product 1 has alignment 1,
				// so weight (1 - 0.9) * 50 = 5 and score 25 / 10 / 500 = 0.005. At alignment 0.91
				// the weight is 0.5, so the same point scores 0.1. Points closer to the movement
				// line are strongly favoured. A zero weight divides to infinity and can never win.
				float score = distance / (Mathf.Max(product, 0.001f) * 10.0f) / (negativeMoveWeight * 100.0f);
				
				if (score < bestScore)
				{
					bestScore = score;
					bestCoverPoint = coverPoint;
				}
			}
			
			return bestCoverPoint;
		}

		/// <summary>
		/// Picks the empty point with the lowest squared distance divided by ten times the facing
		/// match, with no direction or range filter.
		/// </summary>
		public CoverPoint FindBestCover(Soldier soldier, Vector3 coverOrientation)
		{
			if (ObjectList.Count == 0)
			{
				return null;
			}

			float bestScore = 1000.0f;
			CoverPoint bestCoverPoint = null;

			foreach (var cover in ObjectList)
			{
				var emptyCoverPoints = cover.GetEmptyCoverPoints(Team.None);

				if( emptyCoverPoints.Capacity == 0 )
				{
					continue;
				}

				foreach ( var coverPoint in emptyCoverPoints )
				{
					float distance = Vector3.SqrMagnitude(soldier.transform.position - coverPoint.transform.position);
					// localRotation is relative to the parent Cover, unlike the world rotation
					// used by the overload above.
					Vector3 coverDirection = Vector3.Normalize(coverPoint.transform.localRotation * Vector3.left);
					float product = Vector3.Dot(coverDirection, Vector3.Normalize(coverOrientation));

					// With product 1, a point 10 units away scores 100 / 10 = 10 and 20 at product
					// 0.5. Only points within 100 units can beat the 1000 cutoff. Points facing
					// away are clamped to 0.00001 and score so high they are effectively excluded.
					float score = distance / (Mathf.Max(product, 0.00001f) * 10.0f);

					if (score < bestScore)
					{
						bestScore = score;
						bestCoverPoint = coverPoint;
					}
				}
			}

			return bestCoverPoint;
		}

		/// <summary>
		/// Returns the nearest empty point of the given team whose grid X index lies in the
		/// inclusive range [minGridIndex, maxGridIndex], with no distance limit; null if none
		/// qualifies.
		/// </summary>
		public CoverPoint FindBestCoverWithinBorders(Team team, Vector3 position,
			int minGridIndex, int maxGridIndex)
		{
			CoverPoint bestCoverPoint = null;
			float bestDistanceSq = 0f;

			foreach (var cover in ObjectList)
			{
				var emptyCoverPoints = cover.GetEmptyCoverPoints(team);

				if( emptyCoverPoints.Count == 0 )
				{
					continue;
				}

				foreach ( var coverPoint in emptyCoverPoints )
				{
					Vector2 coverGridIndex = coverPoint.GetGridIndex();

					// Only the X index is bounded; the Y index is ignored.
					if( coverGridIndex.x < minGridIndex || coverGridIndex.x > maxGridIndex )
						continue;

					float distanceSqr = (coverPoint.transform.position - position).sqrMagnitude;

					if( bestCoverPoint == null || distanceSqr < bestDistanceSq )
					{
						bestDistanceSq = distanceSqr;
						bestCoverPoint = coverPoint;
					}
				}
			}

			return bestCoverPoint;
		}

		//=================================================================
		//=================================================================

		protected List<CoverPoint> FindCoverPointsInDirection(Vector3 startPosition, float searchRange, Vector3 direction)
		{
			// Range is compared squared to avoid a square root. A dot product above 0.9 keeps
			// points within about 26 degrees of the direction. A point exactly at startPosition
			// normalizes to zero, gives dot 0 and is excluded.
			float searchRangeSq = searchRange * searchRange;
			Vector3 direction2 = direction.normalized;
			List<CoverPoint> coverPoints = new List<CoverPoint>();

			foreach (var cover in ObjectList)
			{
				var emptyCoverPoints = cover.GetEmptyCoverPoints(Team.None);

				if ( emptyCoverPoints.Capacity == 0 )
				{
					continue;
				}
				
				foreach ( var coverPoint in emptyCoverPoints )
				{
					Vector3 difference = coverPoint.transform.position - startPosition;
					Vector3 difference2 = difference.normalized;

					if( difference.sqrMagnitude > searchRangeSq )
					{
						continue;
					}

					float product = Vector3.Dot(direction2, difference2);

					if (product > 0.9f)
					{
						coverPoints.Add(coverPoint);
					}
				}
			}

			return coverPoints;
		}

		protected List<Cover> FindCoversInDirection(Vector3 startPosition, float searchRange, Vector3 direction)
		{
			float searchRangeSq = searchRange * searchRange;
			Vector3 direction2 = direction.normalized;
			List<Cover> covers = new List<Cover>();
			
			foreach (var cover in ObjectList)
			{
				// Same range and bearing test as above, but on the Cover's own position rather
				// than its points.
				Vector3 difference = cover.transform.position - startPosition;
				Vector3 difference2 = difference.normalized;

				if( difference.sqrMagnitude > searchRangeSq )
					continue;

				float product = Vector3.Dot(direction2, difference2);

				if(product > 0.9f)
				{
					covers.Add(cover);
				}
			}

			return covers;
		}
	}
}
