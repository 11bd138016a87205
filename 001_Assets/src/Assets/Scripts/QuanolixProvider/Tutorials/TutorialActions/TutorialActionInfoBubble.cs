/*
 * Shows or hides a tutorial info bubble through the base UI-control action. On Enable it finds the
 * child marked with _BubbleTextComponentID, fills it with localised text in which "Commander" is
 * replaced by the player's name, and restarts its text-flow animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Our
{
	public class TutorialActionInfoBubble : TutorialActionUIControllBase
	{
		private const string TAG =  "TutorialActionOpenInfoBubble: ";

		public string _BubbleTextComponentID;
		[TextArea()]
		public string _TextToDisplay;

		protected override void OnEnable()
		{
			base.OnEnable();
			HandleUISpawnOperation();
			HandleOperation();
		}
		protected override void OnDisable()
		{
			base.OnDisable();
		}

		private void HandleOperation()
		{
			if(_Operation == TutorialActionUIControllBase.Operation.Enable)
			{
				ComponentWithID[] cms = _UIPrefabInstance.GetComponentsInChildren<ComponentWithID>();
				foreach(ComponentWithID cm in cms)
				{
					if(cm.ID == _BubbleTextComponentID)
					{
						string displayText = Localisation.Get().GetRawString(_TextToDisplay);
						// For naming the commander
						string userName = GameData.Get().PlayerDataHandler.GetUserName();
						// The literal word stays when no user name is stored.
						if(!userName.IsEmptyOrNull())
						{
							displayText = displayText.Replace("Commander", userName);
						}
						Text txt = cm.GetComponentWithID<Text>();
						txt.text = displayText;

						TextFlowTutorialTransition textFlow = txt.GetComponent<TextFlowTutorialTransition>();
						if(textFlow != null)
						{
							// A bubble that was reused rather than newly created gets no start
							// delay, so its text flows in at once.
							if(!_NewUICreated)
							{
								textFlow.Delay = 0;
							}
							textFlow.RestartTransition();
						}
					}
				}
				// Any operation other than Enable or Disable leaves the state unchanged.
				SetState(ActionState.Succeeded);
			}
			else if(_Operation == TutorialActionUIControllBase.Operation.Disable)
			{
				SetState(ActionState.Succeeded);
			}
		}
	
	}
}
