/*
 * Sits beside an Animator and forwards fast-forward requests and animation-event callbacks to a
 * GUIAnimatorControllerBase configuration that Initialize must supply first. FastForwardAnim
 * defers OnFastForward by one frame through a coroutine, and a running flag keeps repeated calls
 * from starting more than one; FinishFastForwardAnim completes a pending request at once.
 */
using System.Collections;
using UnityEngine;

namespace Our.UI
{
	[RequireComponent(typeof (Animator))]
	public class GUIAnimatorControllerComponent : MonoBehaviour
	{
		private const string TAG = "GUIAnimatorControllerComponent: ";
		
		private GUIAnimatorControllerBase _AnimatorConfiguration;
		
		private bool _IsFastForwardRunning;
		
		
		public void Initialize(GUIAnimatorControllerBase animatorConfiguration) {
			_AnimatorConfiguration = animatorConfiguration;
		}

		public void FastForwardAnim() {
			if (!_IsFastForwardRunning) {
				StartCoroutine(FastForwardAnimCoroutine());
			}
		}
		private IEnumerator FastForwardAnimCoroutine() {
			_IsFastForwardRunning = true;

			try {
				yield return null;

				_AnimatorConfiguration.OnFastForward();				
			} finally {
				_IsFastForwardRunning = false;
			}
		}
		
		public void Animator_DeactivateGameObject() {
			gameObject.SetActive(false);
		}
		public void Animator_DisableAnimator() {
			if (_AnimatorConfiguration != null && _AnimatorConfiguration.Animator != null) {
				_AnimatorConfiguration.Animator.enabled = false;
			}
		}
		
		public void FinishFastForwardAnim() {
			if (_IsFastForwardRunning) {
				_IsFastForwardRunning = false;

				_AnimatorConfiguration.OnFastForward();
				_AnimatorConfiguration.OnFastForwardFinish();
			}
		}


		/// <summary>
		/// Each time the object is re-enabled, the configuration is asked to apply its stored
		/// values again; this is skipped until Initialize has run.
		/// </summary>
		protected void OnEnable() {
			if (_AnimatorConfiguration != null) {
				_AnimatorConfiguration.UseLastValues();
			}
		}
		protected void OnDisable() {
			_IsFastForwardRunning = false;
		}
	}
}
