/*
 * Adds a duration and a damage reduction coefficient to the base ability data. Modify scales both
 * through their own modifiers after base.Modify. Copy moves range, cooldown, command point cost
 * and both new fields into a new instance.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	[Serializable]
	public class SpecialAbilityCoffeeShockData : SoldierDataHandlerBase.SpecialAbilityDataBase
	{
		[SerializeField]
		[JsonProperty]
		public float _Duration;

		[SerializeField]
		[JsonProperty]
		public float _DamageReductionCoefficient;

		public override void Modify(SoldierDataHandlerBase.SpecialAbilityPropertiesModifiers modifier)
		{
			base.Modify(modifier);
			this._Duration = modifier._DurationModifier.ModifyValue(this._Duration);
			this._DamageReductionCoefficient = modifier._DamageReductionModifier.ModifyValue(this._DamageReductionCoefficient);
		}

		public override SoldierDataHandlerBase.SpecialAbilityDataBase Copy()
		{
			// A fresh object filled field by field, so modifying the copy leaves the source
			// untouched.
			SpecialAbilityCoffeeShockData copy = new SpecialAbilityCoffeeShockData();
			copy._Range = this._Range;
			copy._Cooldown = this._Cooldown;
			copy._CommandPointsCost = this._CommandPointsCost;
			copy._Duration = this._Duration;
			copy._DamageReductionCoefficient = this._DamageReductionCoefficient;

			return copy;
		}
	}
}
