/*
 * Starts the mission named by _NextLevelID when this step is enabled, after optionally writing a
 * star result onto the current mission.
 */
using Our;

using UnityEngine;

namespace Our
{
	public class TutorialActionLoadLevel : TutorialActionBase
	{
		private const string TAG = "TutorialActionLoadLevel: ";

		public string _NextLevelID;
		public int _SetLastMissionStarResult;

		public bool _AllowNextAction;

		protected override void OnEnable()
		{
			base.OnEnable();
			// A star result of 0 or less leaves the current mission's result unchanged.
			if(_SetLastMissionStarResult > 0)
			{
				if(MissionController.Get().CurrentMissionData != null)
				{
					MissionController.Get().CurrentMissionData.SetPlayerStarResult(_SetLastMissionStarResult);
				}
			}
			MissionController.Get().StartMission(_NextLevelID);
			// Without _AllowNextAction the step never succeeds, so the tutorial stops at this
			// step.
			if(_AllowNextAction)
			{
				SetState(ActionState.Succeeded);
			}
			else
			{
				Debug.Log("TutorialActionLoadLevel: Tutorial ended!");
			}
		}
	}
}
