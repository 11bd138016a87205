/*
 * Base for serializable wrappers around one named Animator parameter. Initialize binds the shared
 * configuration and caches the hash of the name. Subclasses check BeforeAnimatorUpdate before
 * every write: it logs an error when the configuration or its Animator is missing, and returns
 * true only for an active, enabled Animator.
 */
using System;
using UnityEngine;

namespace Our.UI
{
	[Serializable]
	public abstract class GUIAnimatorPropertyBase
	{
		private const string TAG = "GUIAnimatorPropertyBase: ";
		
		[Tooltip("Name of animator property. It can be left empty if you don't want to use it in the animator.")]
		[SerializeField]
		private string _PropertyName = string.Empty;
		
		/// <summary>
		/// Valid only after Initialize; if the name changes later, this hash keeps the old value.
		/// </summary>
		protected int _PropertyNameHash;

		protected GUIAnimatorControllerBase _AnimatorConfiguration;
		
		public abstract void UseLastValue();

		
		public GUIAnimatorPropertyBase(string defaultPropertyName) {
			_PropertyName = defaultPropertyName;
		}

		public static bool IsPropertyEmpty(string propertyName) {
			return propertyName.IsEmptyOrNull();
		}
		
		public void Initialize(GUIAnimatorControllerBase animatorConfiguration) {
			_AnimatorConfiguration = animatorConfiguration;

			UpdatePropertiesHashes();
		}
		protected virtual void UpdatePropertiesHashes() {
			_PropertyNameHash = Animator.StringToHash(_PropertyName);
		}
		
		protected bool IsPropertyEmpty() {
			return IsPropertyEmpty(_PropertyName);
		}

		protected bool BeforeAnimatorUpdate() {
			bool isOk = _AnimatorConfiguration != null && _AnimatorConfiguration.Animator != null;
			if (!isOk) {
				Debug.LogError(TAG + "Animator configuration is not initialized! ({0})".Format_(_PropertyNameHash));
			} else {
				_AnimatorConfiguration.BeforeAnimatorUpdate();
			}

			// When the Animator exists but is inactive, the configuration's BeforeAnimatorUpdate
			// still runs; only the parameter write is skipped.
			return isOk && _AnimatorConfiguration.Animator.isActiveAndEnabled;
		}
		protected void AfterAnimatorUpdate() {}

		
		protected void OnValueChanged() {
			if (_AnimatorConfiguration.OnValueChangeTrigger != null) {
				_AnimatorConfiguration.OnValueChangeTrigger.SetTrigger();
			}
		}
	}
}
