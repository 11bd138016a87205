/*
 * Adds a duration, a spread tick length, a maximum number of secondary taunts and a spread range
 * to the base ability data. Modify scales only the duration. Copy moves all four fields plus
 * range, cooldown and command point cost into a new instance.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	[Serializable]
	public class SpecialAbilityTauntAbilityData : SoldierDataHandlerBase.SpecialAbilityDataBase
	{
		[SerializeField]
		[JsonProperty]
		public float _Duration;

		[SerializeField]
		[JsonProperty]
		public float _SpreadTickDuration;

		[SerializeField]
		[JsonProperty]
		public int _MaxSecondaryTaunts;

		[SerializeField]
		[JsonProperty]
		public int _SpreadRange;

		public override void Modify(SoldierDataHandlerBase.SpecialAbilityPropertiesModifiers modifier)
		{
			// Spread tick, secondary taunt count and spread range pass through Modify unchanged.
			base.Modify(modifier);
			this._Duration = modifier._DurationModifier.ModifyValue(this._Duration);
		}

		public override SoldierDataHandlerBase.SpecialAbilityDataBase Copy()
		{
			SpecialAbilityTauntAbilityData copy = new SpecialAbilityTauntAbilityData();
			copy._Range = this._Range;
			copy._Cooldown = this._Cooldown;
			copy._CommandPointsCost = this._CommandPointsCost;
			copy._Duration = this._Duration;
			copy._SpreadTickDuration = this._SpreadTickDuration;
			copy._MaxSecondaryTaunts = this._MaxSecondaryTaunts;
			copy._SpreadRange = this._SpreadRange;

			return copy;
		}
	}
}
