/*
 * Shows a special-ability target icon over a cover and fires the active ability at that cover when
 * the soldier button is released. Start hides the icon, caches the Cover above the parent and
 * hooks the button's pointer-up event, which OnDestroy unhooks. Update calls EnableTarget or
 * DisableTarget only when the cover's IsTargetableByActiveAbility differs from _TargetEnabled, so
 * the HUD component is not updated every frame.
 */
using UnityEngine.EventSystems;
using UnityEngine;

namespace Our.UI
{
	[RequireComponent(typeof(HUDWorldSpaceAnchor))]
	public class HUDCoverSpecialAbilityTarget : MonoBehaviour
	{
		const string TAG = "HUDCoverSpecialAbilityTarget: ";
		bool _TargetEnabled;
		Cover _CachedCover;
		
		protected void Start()
		{
			//Default state turns off the target indicator
			DisableTarget();
			
			_CachedCover = transform.parent.GetComponentOrInParents<Cover>();
			
			SoldierButtonHUDComponent soldierHUDButton = HUDWorldSpaceAnchor.GetHudComponent<SoldierButtonHUDComponent>(gameObject);
			if (soldierHUDButton != null)
			{
				soldierHUDButton.OnSoldierPointerUp += OnTargetClicked;
			}
		}
		
		protected void Update()
		{
			if (_CachedCover.IsTargetableByActiveAbility != _TargetEnabled)
			{
				if (_CachedCover.IsTargetableByActiveAbility)
				{
					EnableTarget();
				}
				else
				{
					DisableTarget();
				}
			}
		}
		
		protected void OnDestroy()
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
			// cover as its target.
			if (combatScene.ActiveSpecialAbility != null)
			{
				combatScene.ActiveSpecialAbility.UseSpecialAbility (_CachedCover);
			}
		}
	}
}
