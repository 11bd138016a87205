/*
 * Skill data that folds its own cover modifiers into the object it is given, but only when that
 * object is a CoverPropertiesModifiers. It returns whether it combined anything, so any other
 * modifier type is left untouched and gets false.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// A cover skill: changes the cover's properties while active.
	/// </summary>
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class CoverSkillDataHandlerBase : SkillDataHandlerBase
	{
		[SerializeField]
		[JsonProperty]
		public CoverDataHandlerBase.CoverPropertiesModifiers _CoverPropertiesModifiers = new CoverDataHandlerBase.CoverPropertiesModifiers();

		public override bool CombinePropertyModifiers(object propertiesModifiers)
		{
			CoverDataHandlerBase.CoverPropertiesModifiers coverModifiers = propertiesModifiers as CoverDataHandlerBase.CoverPropertiesModifiers;
			if (coverModifiers != null)
			{
				coverModifiers.Combine(_CoverPropertiesModifiers);
				return true;
			}

			return false;
		}
	}
}
