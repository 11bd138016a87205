/*
 * Defines an action with no behaviour of its own, marked unique in its constructor and built by a
 * static factory.
 */
using Quanolix.Utility;
using UnityEngine;

namespace Our
{
	public class SoldierIdleAction : Action
	{
		protected SoldierIdleAction(MonoBehaviour creator) : base(creator)
		{
			_Unique = true;
		}

		public static SoldierIdleAction Create(Soldier instigator)
		{
			SoldierIdleAction action = new SoldierIdleAction(instigator);
			return action;
		}
	}
}
