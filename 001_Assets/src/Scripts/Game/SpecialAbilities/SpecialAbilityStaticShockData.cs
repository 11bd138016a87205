/*
 * Adds a duration to the base ability data. Modify scales it through the duration modifier after
 * base.Modify, and Copy builds a new instance from range, cooldown, command point cost and
 * duration.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	[Serializable]
	public class SpecialAbilityStaticShockData : SoldierDataHandlerBase.SpecialAbilityDataBase
	{
		[SerializeField]
		[JsonProperty]
		public float _Duration;

		public override void Modify(SoldierDataHandlerBase.SpecialAbilityPropertiesModifiers modifier)
		{
			base.Modify(modifier);
			this._Duration = modifier._DurationModifier.ModifyValue(this._Duration);
		}

		public override SoldierDataHandlerBase.SpecialAbilityDataBase Copy()
		{
			// A fresh object filled field by field, so changes to the copy never reach the source.
			SpecialAbilityStaticShockData copy = new SpecialAbilityStaticShockData();
			copy._Range = this._Range;
			copy._Cooldown = this._Cooldown;
			copy._CommandPointsCost = this._CommandPointsCost;
			copy._Duration = this._Duration;

			return copy;
		}
	}
}
