/*
 * Base for tutorials that run once after a building exists. A save key "tutorial_building_built_"
 * plus the name holds 1 after finishing, and that value deactivates the controller. Until then,
 * each start check requires that no restrictive screen is open, the base is in military base mode
 * and the building is built. Only then does it count _DelayedStart down.
 */
using UnityEngine;
using Our.UI;

namespace Our
{
	public abstract class TutorialFlowControllerBuildingBuilt : TutorialFlowController
	{
		protected abstract bool IsBuildingBuilt();
		protected abstract string BuildingName { get; }

		private int _CachedNumInits = 0;
		private float _DelayedStart = 1f;
		
		protected override void Start()
		{
			_CachedNumInits = GameSaveController.Get().GetInt(GetSaveString(), 0);
			base.Start();
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
		}
		
		protected string GetSaveString()
		{
			return "tutorial_building_built_" + BuildingName;
		}
		
		protected override void OnTutorialFinished()
		{
			GameSaveController.Get().SetInt(GetSaveString(), 1);
			
			gameObject.SetActive(false);
		}
		
		protected override bool CheckStartCondition()
		{
			if (_CachedNumInits >= 1)
			{
				gameObject.SetActive(false);
				return false;
			}
			else if (_CachedNumInits == 0)
			{
				RestrictiveScreensWatcher restrictiveScreensWatcher = RestrictiveScreensWatcher.Get();
				if (restrictiveScreensWatcher != null && restrictiveScreensWatcher.IsRestrictiveScreenOpened)
				{
					return false;
				}
				
				if (MilitaryBaseController.Get() != null &&
				    MilitaryBaseController.Get().BaseMode != MilitaryBaseController.MilitaryBaseMode.MilitaryBase)
				{
					return false;
				}
				
				if (IsBuildingBuilt())
				{
					// Only checks where every condition holds use up the delay, and the countdown
					// is not reset when a condition later fails. With 1 s at 60 fps, about 60
					// passing checks go by before it returns true.
					_DelayedStart -= Time.deltaTime;
					
					if (_DelayedStart <= 0f)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
			}
			
			return false;
		}
	}
}
