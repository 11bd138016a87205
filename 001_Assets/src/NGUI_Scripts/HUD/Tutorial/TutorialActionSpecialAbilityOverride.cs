/*
 * Turns a named soldier's special ability handler on or off in Start. The soldier is found by
 * matching its GameObject name against _SoldierName. If no soldier matches, or the match has no
 * handler, an error is logged and the action fails without changing anything.
 */
using UnityEngine;

namespace Our
{
	public class TutorialActionSpecialAbilityOverride : TutorialActionBase 
	{
		const string TAG = "TutorialActionSpecialAbilityOverride: ";

		[System.Serializable]
		protected enum Operation
		{
			Enable,
			Disable
		}

		[SerializeField]
		protected Operation _Operation = Operation.Enable;
		
		[SerializeField]
		protected string _SoldierName;

		void Start()
		{
			SoldierSpecialAbilityHandler ability = FindSpecialAbility();

			if (ability == null)
			{
				SetState(ActionState.Failed);
				return;
			}

			if (_Operation == Operation.Disable)
			{
				ability.enabled = false;
			}
			else if (_Operation == Operation.Enable)
			{
				ability.enabled = true;
			}

			SetState(ActionState.Succeeded);
		}

		SoldierSpecialAbilityHandler FindSpecialAbility()
		{
			SoldierSpecialAbilityHandler ret = null;

			foreach (Soldier soldier in Quanolix.Utility.GameObjectManager<Soldier, SoldierManager>.Get().AllSoldiers)
			{
				// The first soldier with a matching name is used, and the loop stops there, so
				// later soldiers with the same name are never checked.
				if (soldier.name == _SoldierName)
				{
					ret = soldier.GetComponent<SoldierSpecialAbilityHandler>();
					break;
				}
			}

			if (ret == null)
			{
				Debug.LogError(TAG + "Special ability not found on soldier: " + _SoldierName);
			}
			
			return ret;
		}
	}
}
