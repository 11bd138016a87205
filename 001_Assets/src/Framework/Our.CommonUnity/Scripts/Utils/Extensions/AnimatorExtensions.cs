/*
 * Counts how many animation events calling a given function name appear in the clips of an
 * Animator's controller, and expects each clip that has the event to contain it the same number of
 * times. The count is done per clip with CalculateCount from IEnumerableExtensions. Mismatches are
 * logged against the controller.
 */
using UnityEngine;


namespace Our
{
	public static class AnimatorExtensions
	{
		private const string TAG = "AnimatorExtensions: ";


		//******************************************
		public static int CalculateEventCountInSingleAnimation(this Animator animator, string eventName)
		{
			int count = 0;


			RuntimeAnimatorController animatorController = animator.runtimeAnimatorController;
			if (animatorController == null)
			{
				Debug.LogError(TAG + "Animation controller is not assigned on object: " + animator.name);
				// With no controller assigned, the result is 0 after an error is logged.
				return count;
			}

			AnimationClip[] animationClips = animatorController.animationClips;

			AnimationClip multiEventClip = null;

			for (int ii = 0; ii < animationClips.Length; ++ii)
			{
				AnimationClip clip = animationClips[ii];

				int instanceCount = clip.events.CalculateCount((AnimationEvent e) =>
				{
					return e.functionName == eventName;
				});

				// Clips with no match are skipped. The first clip with matches sets the result,
				// and a later clip with a different count only logs an error. For example,
				// per-clip counts of 2, 0 and 3 return 2 and log once for the third clip.
				if (instanceCount > 0)
				{
					if (count <= 0)
					{
						multiEventClip = clip;
						count = instanceCount;
					}
					else if (count != instanceCount)
					{
						Debug.LogError(TAG + "Event \"{0}\" count in different clips does not match! (First clip: {1}/{2}, problematic clip: {3}/{4}.)".Format_(eventName, multiEventClip, count, clip, instanceCount), animatorController);
					}
				}
			}

			return count;
		}
	}
}
