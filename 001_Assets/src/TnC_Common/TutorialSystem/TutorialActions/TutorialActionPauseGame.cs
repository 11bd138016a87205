/*
 * Pauses or unpauses the game through the game controller when enabled, as chosen by _Operation,
 * and succeeds immediately.
 */
using UnityEngine;

namespace Our
{
	public class TutorialActionPauseGame : TutorialActionBase 
	{
		const string TAG = "TutorialActionBasicOperations: ";

		public enum PauseGameOperation
		{
			PauseGame,
			UnPauseGame,
		}

		public PauseGameOperation _Operation = PauseGameOperation.PauseGame;

		/// <summary>
		/// The pause change is applied before the state is set, so it is already in effect when the
		/// action reports success.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();

			HandleOperation();

			SetState(ActionState.Succeeded);
		}

		protected override void OnDisable()
		{
			base.OnDisable ();
		}

		void HandleOperation()
		{
			if(_Operation == PauseGameOperation.PauseGame)
			{
				GameController.Get().SetPauseGame(true);
			}
			else if(_Operation == PauseGameOperation.UnPauseGame)
			{
				GameController.Get().SetPauseGame(false);
			}
		}
	}
}
