using UnityEngine;


namespace Our
{
	public class TutorialCombatSceneController : CombatSceneController
	{
		#region singleton
		
		// The proper way to get the singleton.
		static public new TutorialCombatSceneController Get()
		{
			// Returns null when the active controller is not the tutorial subclass.
			return CombatSceneController.Get() as TutorialCombatSceneController;
		}
		
		#endregion
	}
}
