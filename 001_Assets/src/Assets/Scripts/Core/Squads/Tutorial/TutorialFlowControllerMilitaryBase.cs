/*
 * Awake reads the saved count and adds one in memory. The tutorial starts only when that result is
 * 1, meaning a saved value of 0. Finishing saves 2, so later sessions deactivate the controller.
 */
using UnityEngine;

namespace Our
{
	public class TutorialFlowControllerMilitaryBase : TutorialFlowController
	{
		private int _CachedNumInits = 0;

		private void Awake()
		{
			_CachedNumInits = GameSaveController.Get().GetInt("tutorial_military_base_inits", 0);
			_CachedNumInits++;
		}

		protected override void OnTutorialFinished()
		{
			GameSaveController.Get().SetInt("tutorial_military_base_inits", 2);
			
			gameObject.SetActive(false);
		}

		protected override bool CheckStartCondition()
		{
			if (_CachedNumInits > 1)
			{
				gameObject.SetActive(false);
				return false;
			}

			return true;
		}
	}
}
