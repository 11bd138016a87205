/*
 * Intro tutorial that sets a level modifier of 1 on the 1x1 cover, 1x2 cover and rifleman data
 * while enabled, and resets them to 0 on disable. From Start until FinishTutorial, the gameplay
 * screen ignores the available-units count.
 */
using Our.UI;
using UnityEngine;

namespace Our
{
	public class TutorialFlowControllerIntroTutorial : TutorialFlowController
	{
		protected override void OnEnable()
		{
			// Set before base.OnEnable so anything the base does on enable already sees the
			// modified levels.
			GameData.Get().Cover1x1DataHandler.LevelModifier = 1;
			GameData.Get().Cover1x2DataHandler.LevelModifier = 1;
			GameData.Get().RiflemanDataHandler.LevelModifier = 1;

			base.OnEnable();
		}

		protected override void Start()
		{
            base.Start();
			GameplayScreen.Get().IgnoreAvailableUnitsCount(true);
		}

		protected override void FinishTutorial()
		{
			GameplayScreen.Get().IgnoreAvailableUnitsCount(false);
			base.FinishTutorial();
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			GameData.Get().Cover1x1DataHandler.LevelModifier = 0;
			GameData.Get().Cover1x2DataHandler.LevelModifier = 0;
			GameData.Get().RiflemanDataHandler.LevelModifier = 0;
		}
	}
}
