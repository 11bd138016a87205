/*
 * Defines an action that only carries a settable duration and is built through a static factory
 * from the instigating soldier.
 */
using Quanolix.Utility;
using UnityEngine;

namespace Our
{
	public class SoldierDeathAction : Action
	{
		public float Duration {get;set;}

		protected SoldierDeathAction(MonoBehaviour creator) : base(creator) {}

		public static SoldierDeathAction Create(Soldier instigator)
		{
			SoldierDeathAction action = new SoldierDeathAction(instigator);
			return action;
		}
	}
}
