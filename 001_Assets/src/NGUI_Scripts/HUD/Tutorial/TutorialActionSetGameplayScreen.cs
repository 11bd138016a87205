/*
 * In Start, either resets the gameplay screen's spawn buttons from the serialized prefab list and
 * opens the screen, or closes it, depending on _Operation, then succeeds immediately.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
	public class TutorialActionSetGameplayScreen : TutorialActionBase
	{
		const string TAG = "TutorialActionSetGameplayScreen: ";

		public TutorialActionUIControllBase.Operation _Operation = TutorialActionUIControllBase.Operation.Enable;

		[SerializeField]
		protected List<GameObject> _GameplayScreenSpawnPrefabs = null;

		void Start()
		{
			if(_Operation == TutorialActionUIControllBase.Operation.Enable)
			{
				// The buttons are reset before OpenScreen, so the screen opens with this list
				// already applied.
				UI.GameplayScreen.Get().ResetSpawnButtons(_GameplayScreenSpawnPrefabs);
				UI.GameplayScreen.Get().OpenScreen();
			}
			else
			{
				UI.GameplayScreen.Get().CloseScreen();
			}

			SetState(ActionState.Succeeded);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
		}
	}
}
