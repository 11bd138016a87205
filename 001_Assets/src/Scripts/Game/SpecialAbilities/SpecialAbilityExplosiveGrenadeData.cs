/*
 * Adds direct and splash damage to the base ability data. Modify scales each one through its own
 * modifier after base.Modify. Copy moves range, cooldown, command point cost and both damage
 * values into a new instance.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	[Serializable]
	public class SpecialAbilityExplosiveGrenadeData : SoldierDataHandlerBase.SpecialAbilityDataBase
	{
		[SerializeField]
		[JsonProperty]
		public float _Damage;

		[SerializeField]
		[JsonProperty]
		public float _SplashDamage;

		public override void Modify(SoldierDataHandlerBase.SpecialAbilityPropertiesModifiers modifier)
		{
			base.Modify(modifier);
			this._Damage = modifier._DamageModifier.ModifyValue(this._Damage);
			this._SplashDamage = modifier._SplashDamageModifier.ModifyValue(this._SplashDamage);
		}

		public override SoldierDataHandlerBase.SpecialAbilityDataBase Copy()
		{
			// A fresh object filled field by field, so a modified copy leaves the source
			// unchanged.
			SpecialAbilityExplosiveGrenadeData copy = new SpecialAbilityExplosiveGrenadeData();
			copy._Range = this._Range;
			copy._Cooldown = this._Cooldown;
			copy._CommandPointsCost = this._CommandPointsCost;
			copy._Damage = this._Damage;
			copy._SplashDamage = this._SplashDamage;

			return copy;
		}
	}
}
