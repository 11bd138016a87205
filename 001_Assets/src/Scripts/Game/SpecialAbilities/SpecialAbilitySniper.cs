/*
 * Declares an empty class with no members, base type or behaviour.
 */
using UnityEngine;

namespace Our
{
    public class SpecialAbilitySniper
    {
    }
}
