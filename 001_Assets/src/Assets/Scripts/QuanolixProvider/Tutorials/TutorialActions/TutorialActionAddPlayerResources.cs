/*
 * Adds the configured soft currency, hard currency and resources to the player once, in Start, and
 * then marks this tutorial step succeeded.
 */
using UnityEngine;
using Our;

namespace Our
{
	public class TutorialActionAddPlayerResources : TutorialActionBase
	{
		private const string TAG = "TutorialActionAddPlayerResources: ";
		 
		[SerializeField] protected int _SoftCurrency;
		[SerializeField] protected int _HardCurrency;
		[SerializeField] protected int _Resources;

		private void Start()
		{
			GameData.Get().PlayerDataHandler.AddCoins(_SoftCurrency);
			GameData.Get().PlayerDataHandler.AddHardCurrency(_HardCurrency);
			GameData.Get().PlayerDataHandler.AddResources(_Resources);
			
			SetState(ActionState.Succeeded);
		}
	}
}
