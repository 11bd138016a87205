/*
 * Target of special abilities: a settable targetable flag, its ActionCentral and transform, and a
 * per-ability eligibility check.
 */
using UnityEngine;

namespace Our
{
	public interface ISpecialAbilityTarget
	{
        bool IsTargetableByActiveAbility { get; set; }
        ActionCentral ActionCentral { get; }
		Transform transform { get; }

        bool CanBeTargetedBy (SpecialAbilityBase specialAbility);
    }
}
