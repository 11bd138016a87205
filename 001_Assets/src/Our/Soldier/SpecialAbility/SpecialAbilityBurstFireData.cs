/*
 * Burst fire ability data: adds a damage value that Modify scales with the modifier's damage
 * modifier after the base fields are modified, and that Copy carries over with range, cooldown and
 * command point cost.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	[Serializable]
	public class SpecialAbilityBurstFireData : SoldierDataHandlerBase.SpecialAbilityDataBase
	{
		[SerializeField]
		[JsonProperty]
		public float _Damage;

		public override void Modify(SoldierDataHandlerBase.SpecialAbilityPropertiesModifiers modifier)
		{
			base.Modify(modifier);
			this._Damage = modifier._DamageModifier.ModifyValue(this._Damage);
		}

		public override SoldierDataHandlerBase.SpecialAbilityDataBase Copy()
		{
			SpecialAbilityBurstFireData copy = new SpecialAbilityBurstFireData();
			copy._Range = this._Range;
			copy._Cooldown = this._Cooldown;
			copy._CommandPointsCost = this._CommandPointsCost;
			copy._Damage = this._Damage;

			return copy;
		}
	}
}
