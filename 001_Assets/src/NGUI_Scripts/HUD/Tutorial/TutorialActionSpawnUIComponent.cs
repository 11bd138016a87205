/*
 * Applies the base class's UI spawn operation in Start and reports success at once.
 */
using UnityEngine;

namespace Our
{
	public class TutorialActionSpawnUIComponent : TutorialActionUIControllBase
	{
		const string TAG = "TutorialActionSpawnUIComponent: ";

		void Start()
		{
			HandleUISpawnOperation();

			SetState(ActionState.Succeeded);
		}
	}
}
