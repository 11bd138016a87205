/*
 * Turns pressure-drag hovering into mission selection: when a drag begins or the hovered item
 * changes, the mission indicator above that item goes to SelectAndCollectRewardsIfPossible on the
 * selected-mission indicator of the same GameObject.
 */
using UnityEngine;

namespace Our.UI
{
	public class BuildingScreenScrapyardPressureHandler : PressureDragRootBase
	{
		const string TAG = "BuildingScreenScrapyardPressureHandler: ";

		BuildingScreenScrapyardSelectedMissionIndicator _SelectedMissionIndicator;


		protected override void OnBeginPressureDrag(PressureDragItem item)
		{
			base.OnBeginPressureDrag(item);

			OnHoveredItem(item);
		}

		protected override void OnChangedHoveredItem(PressureDragItem item)
		{
			base.OnChangedHoveredItem(item);
			OnHoveredItem(item);
		}


		protected void Awake()
		{
			base.Awake();

			_SelectedMissionIndicator = GetComponent<BuildingScreenScrapyardSelectedMissionIndicator>();
		}

		void OnHoveredItem(PressureDragItem item)
		{
			// A null hovered item is ignored; the parent lookup can still give null for an item
			// that sits outside any mission indicator.
			if(item != null)
			{
				BuildingScreenScrapyardMissionIndicator missionIndicator = item.GetComponentInParent<BuildingScreenScrapyardMissionIndicator>();
				_SelectedMissionIndicator.SelectAndCollectRewardsIfPossible(missionIndicator);
			}
		}
	}
}
