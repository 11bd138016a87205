using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Soldier's HUD button: while this component is disabled the soldier's HUD button is hidden, so the player can't interact with the soldier.
	/// </summary>
	[RequireComponent(typeof(HUDWorldSpaceAnchor))]
	public class HUDSoldierButton : MonoBehaviour
	{
		const string TAG = "HUDSoldierButton: ";

		protected void OnEnable()
		{
			SetSoldierButtonActive(true);
		}

		protected void OnDisable()
		{
			SetSoldierButtonActive(false);
		}

		void SetSoldierButtonActive(bool active)
		{
			SoldierButtonHUDComponent soldierHUDButton = HUDWorldSpaceAnchor.GetHudComponent<SoldierButtonHUDComponent>(gameObject);
			if (soldierHUDButton != null)
			{
				soldierHUDButton.gameObject.SetActive(active);
			}
		}
	}
}
