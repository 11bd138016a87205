/*
 * Wraps one Animator trigger parameter and sets or resets it through the same readiness check as
 * the value properties; with an empty name, both calls leave the Animator untouched.
 */
using System;

namespace Our.UI
{
	[Serializable]
	public class GUIAnimatorTriggerProperty : GUIAnimatorPropertyBase
	{
		private const string TAG = "GUIAnimatorTriggerProperty: ";
		
		
		public GUIAnimatorTriggerProperty(string defaultPropertyName) : base(defaultPropertyName) {}

		public void SetTrigger() {
			if (BeforeAnimatorUpdate()) {
				if (!this.IsPropertyEmpty()) {
					_AnimatorConfiguration.Animator.SetTrigger(_PropertyNameHash);
				}

				AfterAnimatorUpdate();
			}
		}
		public void ResetTrigger() {
			if (BeforeAnimatorUpdate()) {
				if (!this.IsPropertyEmpty()) {
					_AnimatorConfiguration.Animator.ResetTrigger(_PropertyNameHash);
				}

				AfterAnimatorUpdate();
			}
		}

		
		/// <summary>
		/// Triggers keep no value, so there is nothing to replay.
		/// </summary>
		public override void UseLastValue() {}
	}
}
