/*
 * Shows a special-ability target icon over a power generator and fires the active ability at it
 * when the soldier button is released. Start hides the icon, caches the generator above the parent
 * and hooks the button's pointer-up event, which OnDestroy unhooks. Update calls EnableTarget or
 * DisableTarget only when the generator's targetable state differs from _TargetEnabled, so the
 * icon is not reset every frame.
 */
using UnityEngine.EventSystems;
using UnityEngine;

namespace Our.UI
{
	[RequireComponent(typeof(HUDWorldSpaceAnchor))]
	public class HUDPowerSupplySpecialAbilityTarget : MonoBehaviour
	{
		const string TAG = "HUDPowerSupplySpecialAbilityTarget: ";
		bool _TargetEnabled;
		PowerGeneratorBase _Supply;
		
		void Start()
		{
			//Default state turns off the target indicator
			DisableTarget();
			
			_Supply = transform.parent.GetComponentOrInParents<PowerGeneratorBase>();
			
			SoldierButtonHUDComponent soldierHUDButton = HUDWorldSpaceAnchor.GetHudComponent<SoldierButtonHUDComponent>(gameObject);
			if (soldierHUDButton != null)
			{
				soldierHUDButton.OnSoldierPointerUp += OnTargetClicked;
			}
		}
		
		void Update()
		{
			// Targetable state is polled every frame; _TargetEnabled is what keeps the icon from
			// being set again while the state holds.
			if (_Supply.IsTargetableByActiveAbility)
			{
				if (!_TargetEnabled)
				{
					EnableTarget();
				}
			}
			else
			{
				if (_TargetEnabled)
				{
					DisableTarget();
				}
			}
		}
		
		void OnDestroy()
		{
			SoldierButtonHUDComponent soldierHUDButton = HUDWorldSpaceAnchor.GetHudComponent<SoldierButtonHUDComponent>(gameObject);
			if (soldierHUDButton != null)
			{
				soldierHUDButton.OnSoldierPointerUp -= OnTargetClicked;
			}
		}
		
		//Handles the invalid state of the special ability - gray out and disable the hover indicator and the button click
		public void DisableTarget()
		{
			SpecialAbilityTargetHUDComponent specialAbilityTargetHUD = HUDWorldSpaceAnchor.GetHudComponent<SpecialAbilityTargetHUDComponent>(gameObject);
			// The disabled icon gets no sprite; EnableTarget passes the active ability instead.
			specialAbilityTargetHUD.SetSpecialAbilityIconEnabled(false, (Sprite)null);
			_TargetEnabled = false;
		}

		public void EnableTarget()
		{
			SpecialAbilityTargetHUDComponent specialAbilityTargetHUD = HUDWorldSpaceAnchor.GetHudComponent<SpecialAbilityTargetHUDComponent>(gameObject);
			specialAbilityTargetHUD.SetSpecialAbilityIconEnabled(true, CombatSceneController.Get().ActiveSpecialAbility);
			_TargetEnabled = true;
		}
		
		void OnTargetClicked(PointerEventData data)
		{
			TriggerSpecialAbility ();
		}
		
		void TriggerSpecialAbility ()
		{
			CombatSceneController combatScene = CombatSceneController.Get ();

			// A click with no active ability does nothing; otherwise the ability is used with this
			// generator as its target.
			if (combatScene.ActiveSpecialAbility != null)
			{
				combatScene.ActiveSpecialAbility.UseSpecialAbility (_Supply);
			}
		}
	}
}
