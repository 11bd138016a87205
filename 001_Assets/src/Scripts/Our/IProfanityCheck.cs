/*
 * Text filter contract: IsInitialized reports readiness, and IsStringValid reports whether a
 * string passes.
 */
using UnityEngine;

namespace Our
{
	public interface IProfanityCheck
	{
        bool IsInitialized();
        bool IsStringValid(string text);
    }
}
