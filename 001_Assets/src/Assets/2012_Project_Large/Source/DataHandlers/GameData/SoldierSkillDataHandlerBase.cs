/*
 * Stores the soldier and special-ability modifiers a skill contributes, and merges the matching
 * set into a modifiers object passed in by a caller.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// A soldier skill: changes the soldier's properties and its special ability while active.
	/// </summary>
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class SoldierSkillDataHandlerBase : SkillDataHandlerBase
	{
		[SerializeField]
		[JsonProperty]
		public SoldierDataHandlerBase.SoldierPropertiesModifiers _SoldierPropertiesModifiers = new SoldierDataHandlerBase.SoldierPropertiesModifiers();

		[SerializeField]
		[JsonProperty]
		public SoldierDataHandlerBase.SpecialAbilityPropertiesModifiers _SpecialAbilityPropertiesModifiers = new SoldierDataHandlerBase.SpecialAbilityPropertiesModifiers();

		/// <summary>
		/// Tries the soldier-properties type first, then the special-ability type. For null or any
		/// other object nothing is combined and it returns false, so the caller can tell whether
		/// this skill applied.
		/// </summary>
		public override bool CombinePropertyModifiers(object propertiesModifiers)
		{
			SoldierDataHandlerBase.SoldierPropertiesModifiers soldierModifiers = propertiesModifiers as SoldierDataHandlerBase.SoldierPropertiesModifiers;
			if (soldierModifiers != null)
			{
				soldierModifiers.Combine(_SoldierPropertiesModifiers);
				return true;
			}

			SoldierDataHandlerBase.SpecialAbilityPropertiesModifiers specialAbilityModifiers = propertiesModifiers as SoldierDataHandlerBase.SpecialAbilityPropertiesModifiers;
			if (specialAbilityModifiers != null)
			{
				specialAbilityModifiers.Combine(_SpecialAbilityPropertiesModifiers);
				return true;
			}

			return false;
		}
	}
}
