/*
 * In Start, grants or revokes camera control and soldier button input according to two serialized
 * flags, then succeeds immediately. The camera flag goes to the military base camera when one
 * exists and otherwise to the combat camera; if neither exists, the flag has no effect. The
 * soldier flag enables or disables the HUDSoldierButton found under each soldier the soldier
 * manager lists.
 */
using UnityEngine;

namespace Our
{
	public class TutorialActionSetUserInput : TutorialActionBase 
	{
		const string TAG = "TutorialActionSetUserInput: ";

		[SerializeField]
		protected bool _AllowCameraControll = true;

		[SerializeField]
		protected bool _AllowSoldierInteraction = true;

		void Start()
		{
			if (_AllowCameraControll)
			{
				if (MilitaryBaseCameraController.Get() != null)
				{
					MilitaryBaseCameraController.Get().AllowCameraControl = true;
				}
				else if (CombatCameraController.Get() != null)
				{
					CombatCameraController.Get()._AllowCameraControl = true;
				}
			}
			else
			{
				if (MilitaryBaseCameraController.Get() != null)
				{
					MilitaryBaseCameraController.Get().AllowCameraControl = false;
				}
				else if (CombatCameraController.Get() != null)
				{
					CombatCameraController.Get()._AllowCameraControl = false;
				}
			}

			if (_AllowSoldierInteraction)
			{
				foreach (Soldier soldier in Quanolix.Utility.GameObjectManager<Soldier, SoldierManager>.Get().AllSoldiers)
				{
					// Soldiers without a child HUD button are skipped.
					var hud = soldier.GetComponentInChildren<UI.HUDSoldierButton>();
					if (hud != null)
					{
						hud.enabled = true;
					}
				}
			}
			else
			{
				foreach (Soldier soldier in Quanolix.Utility.GameObjectManager<Soldier, SoldierManager>.Get().AllSoldiers)
				{
					var hud = soldier.GetComponentInChildren<UI.HUDSoldierButton>();
					if (hud != null)
					{
						hud.enabled = false;
					}
				}
			}

			SetState(ActionState.Succeeded);
		}

	}
}
