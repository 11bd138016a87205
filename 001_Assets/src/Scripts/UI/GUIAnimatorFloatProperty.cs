/*
 * Wraps one float Animator parameter plus an optional trigger. SetValue stores the value, then
 * writes it and fires the trigger only when the base class reports a ready, active animator.
 */
using System;
using UnityEngine;

namespace Our.UI
{
	[Serializable]
	public class GUIAnimatorFloatProperty : GUIAnimatorPropertyBase
	{
		private const string TAG = "GUIAnimatorFloatProperty: ";
		
		[Tooltip("Trigger which should be activated when value is updated. You can leave it empty if you don't want to activate specific trigger.")]
		[SerializeField]
		private string _TriggerOnValueChange = string.Empty;

		private int _TriggerOnValueChangeHash;
		
		private float _LastValue;


		public GUIAnimatorFloatProperty(string defaultPropertyName) : base(defaultPropertyName) {}
		
		public void SetValue(float value) {
			// The value is stored before the readiness check, so a value set while the animator is
			// inactive can still be resent later by UseLastValue.
			_LastValue = value;

			if (BeforeAnimatorUpdate()) {
				if (!this.IsPropertyEmpty()) {
					_AnimatorConfiguration.Animator.SetFloat(_PropertyNameHash, value);
				}
				
				if (!IsPropertyEmpty(_TriggerOnValueChange)) {
					_AnimatorConfiguration.Animator.SetTrigger(_TriggerOnValueChangeHash);
				}
				
				OnValueChanged();

				AfterAnimatorUpdate();
			}
		}
		public override void UseLastValue()
		{
			SetValue(_LastValue);
		}


		protected override void UpdatePropertiesHashes()
		{
			base.UpdatePropertiesHashes();
			
			// Computed once during Initialize, after the base hash; SetValue only uses the cached
			// hash.
			_TriggerOnValueChangeHash = Animator.StringToHash(_TriggerOnValueChange);
		}
	}
}
