/*
 * Timer query: whether it is running and the seconds remaining, as a float.
 */
using UnityEngine;

namespace Our{
	public interface IRemainingTime
	{
		bool IsTimerRunning ();
		float GetRemainingTimeSecons ();
	}
}
