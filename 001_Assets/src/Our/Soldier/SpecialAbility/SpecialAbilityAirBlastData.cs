/*
 * Air blast ability data: adds a maximum travel range, which Copy carries over together with the
 * base range, cooldown and command point cost.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	[Serializable]
	public class SpecialAbilityAirBlastData : SoldierDataHandlerBase.SpecialAbilityDataBase
	{
		[SerializeField]
		[JsonProperty]
		public float _MaxTravelRange;

		public override SoldierDataHandlerBase.SpecialAbilityDataBase Copy()
		{
			SpecialAbilityAirBlastData copy = new SpecialAbilityAirBlastData();
			copy._Range = this._Range;
			copy._Cooldown = this._Cooldown;
			copy._CommandPointsCost = this._CommandPointsCost;
			copy._MaxTravelRange = this._MaxTravelRange;

			return copy;
		}
	}
}
