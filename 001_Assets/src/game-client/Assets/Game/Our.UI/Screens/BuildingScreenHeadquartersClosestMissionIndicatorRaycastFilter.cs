/*
 * Limits UI raycast hits on a mission indicator to pointers nearer to it than to any other
 * indicator in its mission set, so overlapping indicators resolve to the closest one.
 */
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// <para>Just trys to check if the current clicked mission indicator is the closest to the click postion.</para>
	/// </summary>
	public class BuildingScreenHeadquartersClosestMissionIndicatorRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
	{
		#region Fields

		private const string TAG = "BuildingScreenHeadquartersClosestMissionIndicatorRaycastFilter: ";

		[SerializeField]
		private BuildingScreenHeadquartersMissionIndicator _MissionIndicator;
		#endregion

		#region Properties

		public BuildingScreenHeadquartersMissionIndicator MissionIndicator
		{
			get
			{
				if(_MissionIndicator == null)
				{
					_MissionIndicator = GetComponentInParent<BuildingScreenHeadquartersMissionIndicator>();
				}
				return _MissionIndicator;
			}
		}
		#endregion

		#region Methods

		public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
		{
			// Without an event camera, the screen point is used directly as the world point, as on
			// overlay canvases.
			Vector3 worldPoint = eventCamera != null ? eventCamera.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
			return MissionIndicator.IsClosestIndicatorInSet(worldPoint);
		}
		#endregion
	}
}
