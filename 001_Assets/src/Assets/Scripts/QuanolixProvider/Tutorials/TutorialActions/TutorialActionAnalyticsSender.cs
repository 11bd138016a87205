/*
 * Sends one tutorial analytics event, chosen from a fixed list in the inspector, whenever this
 * step is enabled, and then marks the step succeeded straight away.
 */
using UnityEngine;

namespace Our
{
	public class TutorialActionAnalyticsSender : TutorialActionBase
	{
		private const string TAG =  "TutorialAnalyticsSenderAction: ";

		/// <summary>
		/// The inspector offers only these names; the chosen string is sent unchanged.
		/// </summary>
		[PopUp("tcTutorial01Started", "tcTutorial01SoldierPlaced", "tcTutorial01CoverPlaced", "tcTutorial01Finished",
			  "tcTutorial02Started", "tcTutorial02SoldierPlaced", "tcTutorial02CoverPlaced", "tcTutorial02BatteryDestroyed", 
			  "tcTutorial02SoldierMoved", "tcTutorial02Finished",
			  "tcTutorial_m01HQBuilt", "tcTutorial_m01BarracksBuilt", "tcTutorial_m01HQEntered", "tcTutorial_m01PlayNextMapClicked",
			  "tcTutorial_m02CoverLabBuilt", "tcTutorial_m02FactoryBuilt", "tcTutorial_m02FactoryEntered", "tcTutorial_m02CoversConstructed", "tcTutorial_m02HQEntered", "tcTutorial_m02Mission03Started")]
		[SerializeField]
		protected string EventName;

		protected override void OnEnable()
		{
			base.OnEnable();

			GameplayEventLogger.Get().SendTutorialEvent(EventName);

			SetState(ActionState.Succeeded);
		}
	}
}
