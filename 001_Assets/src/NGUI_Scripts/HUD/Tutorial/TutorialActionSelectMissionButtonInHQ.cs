/*
 * Selects one mission indicator on the headquarters screen by the serialized ID and succeeds at
 * once, without waiting for player input.
 */
using UnityEngine;

namespace Our
{
	public class TutorialActionSelectMissionButtonInHQ : TutorialActionBase
	{
		const string TAG = "TutorialActionSelectMissionButtonInHQ: ";

		[SerializeField]
		string _MissionID = string.Empty;

		protected override void OnEnable()
		{
			base.OnEnable();
			
			UI.BuildingScreenHeadquarters.Get().SelectMissionIndicator(_MissionID);
			
			SetState(ActionState.Succeeded);
		}
	}
}
