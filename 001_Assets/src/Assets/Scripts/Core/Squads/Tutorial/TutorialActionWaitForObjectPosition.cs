/*
 * Tutorial action that succeeds when every wait entry sees exactly its expected number of soldiers
 * or covers with the given name. An entry with a centre object counts only those within its
 * radius. The action fails once a real-time timeout passes. Update recounts every entry from the
 * manager lists on each frame, so objects that leave or arrive are reflected right away. An empty
 * _WaitData list succeeds on the first frame.
 */
using UnityEngine;
using System.Collections.Generic;
using Quanolix.Utility;

namespace Our
{
	public class TutorialActionWaitForObjectPosition : TutorialActionBase
	{
		const string TAG = "TutorialActionWaitForObjectPosition: ";

		public enum ObjectType
		{
			Soldier,
			Cover
		}

		[System.Serializable]
		public class WaitToObjectInfo
		{
			public string _ObjectName;
			public int _ObjectsCount = 0;
			public GameObject _WorldRangeCenter;
			public float _RangeToCheck;

			/// <summary>
			/// Runtime tally that Update rebuilds on each frame; it is never read from saved data.
			/// </summary>
			[HideInInspector]
			public int _CurrentCount = 0;
		}

		[SerializeField]
		protected ObjectType _GameObjectType = ObjectType.Soldier;

		/// <summary>
		/// Max time to wait in seconds.
		/// Set to -1 to disable.
		/// </summary>
		[SerializeField]
		protected float _MaxTimeToWaitSeconds;

		/// <summary>
		/// Objects in the scene to wait to. They should be registered in the proper managers.
		/// </summary>
		[SerializeField]
		protected List<WaitToObjectInfo> _WaitData;

		/// <summary>
		/// Set in Start from Time.realtimeSinceStartup, so the timeout ignores time scale and
		/// pauses.
		/// </summary>
		protected float _StartTime = 0f;

		private void Start()
		{
			_StartTime = Time.realtimeSinceStartup;
		}

		private void Update()
		{
			if (_GameObjectType == ObjectType.Soldier)
			{
				bool isSucceeded = true;

				foreach (var wait in _WaitData)
				{
					wait._CurrentCount = 0;

					// Check if all are found by the provided config.
					foreach (var soldier in GameObjectManager<Soldier, SoldierManager>.Get().AllSoldiers)
					{
						if (soldier.gameObject.name == wait._ObjectName)
						{
							if (wait._WorldRangeCenter != null)
							{
								if (IsInDistance(soldier.gameObject, wait._WorldRangeCenter, wait._RangeToCheck))
								{
									wait._CurrentCount++;
								}
							}
							else
							{
								wait._CurrentCount++;
							}
						}
					}

					// Equality is exact, so more matching objects than _ObjectsCount also blocks
					// success. For example, 3 found against 2 expected keeps waiting.
					isSucceeded = isSucceeded && wait._CurrentCount == wait._ObjectsCount;
				}

				if (isSucceeded)
				{
					SetState(ActionState.Succeeded);
				}
			}
			else if (_GameObjectType == ObjectType.Cover)
			{
				bool isSucceeded = true;

				foreach (var wait in _WaitData)
				{
					wait._CurrentCount = 0;

					// Check if all are found by the provided config.
					foreach (var cover in GameObjectManager<Cover, CoverManager>.Get().AllCovers)
					{
						if (cover.gameObject.name == wait._ObjectName)
						{
							if (wait._WorldRangeCenter != null)
							{
								if (IsInDistance(cover.gameObject, wait._WorldRangeCenter, wait._RangeToCheck))
								{
									wait._CurrentCount++;
								}
							}
							else
							{
								wait._CurrentCount++;
							}
						}
					}

					isSucceeded = isSucceeded && wait._CurrentCount == wait._ObjectsCount;
				}

				if (isSucceeded)
				{
					SetState(ActionState.Succeeded);
				}
			}

			// Time for waiting is over. Fail the action.
			if (_MaxTimeToWaitSeconds > 0 &&
			   _StartTime + _MaxTimeToWaitSeconds < Time.realtimeSinceStartup)
			{
				SetState(ActionState.Failed);
			}
		}

		private bool IsInDistance(GameObject go, GameObject center, float range)
		{
			var posSoldier = go.transform.position;
			var posCenter = center.transform.position;

			var dist = Vector3.Distance(posSoldier, posCenter);

			// Strict comparison, so an object lying exactly on the radius does not count.
			return dist < range;
		}
	}
}
