/*
 * Drives a progress value from 0 to 1 and hands it to a subclass's UpdateAnimation. When
 * self-animated, Update moves progress toward 1 for Forward or toward 0 for Reverse at 1/Duration
 * per second. Otherwise progress is written from outside, through the property or by the animation
 * system. The component's enabled flag doubles as the running flag, so Update stops once the
 * target is reached, and the finish callbacks fire at that point in play mode only.
 */
using System;
using UnityEngine;

namespace Our
{
	[ExecuteInEditMode]
	public abstract class ScreenTransitionBase : MonoBehaviour
	{
		private const string TAG = "ScreenTransitionBase: ";

		public enum AnimationDirection
		{
			Forward, Reverse
		}

		public delegate void OnFinishedDelegate();

		/// <summary>
		/// Persistent finished event, raised on every finish and left in place afterward.
		/// </summary>
		public OnFinishedDelegate _OnFinished;

		private AnimationDirection _Direction;

		/// <summary>
		/// One-shot finished callback set by the Play methods and cleared after it runs.
		/// </summary>
		protected OnFinishedDelegate _OnFinishCallback;

		[Tooltip("Settings for self-animated animation.")]
		[SerializeField]
		public SelfAnimateSettings _SelfAnimateSettings = new SelfAnimateSettings();

		[Serializable]
		public class SelfAnimateSettings
		{
			[Tooltip("If checked, this component will automatically animate self. If unchecked, progress value must be animated externally, for example using Unity's Mecanim.")]
			[SerializeField]
			public bool _Enabled = true;

			[Tooltip("Duration of animation (applied only if self-animated) [s]")]
			[SerializeField]
			public float _Duration = 1f;

			[Tooltip("If checked, unscaled delta time will be used to self-animated, if unchecked, scaled delta time will be used.")]
			[SerializeField]
			public bool _UseUnscaledDeltaTime = true;
		}

		[Tooltip("Progress of animation. It's updated automatically if self-animated,otherwise it must be updated externally. [0-1]")]
		[Range(0f, 1f)]
		[SerializeField]
		private float _Progress;

		protected ScreenTransitionBase()
		{
		}

		public float Progress
		{
			get
			{
				return this._Progress;
			}

			set
			{
				if (this._Progress != value)
				{
					this._Progress = value;

					// Only externally driven progress may finish here; a self-animated transition
					// is re-enabled so that Update carries on.
					this.UpdateAnimationProgress(!this._SelfAnimateSettings._Enabled);
				}
			}
		}

		public AnimationDirection Direction
		{
			get
			{
				return this._Direction;
			}

			set
			{
				if (this._Direction != value)
				{
					this._Direction = value;

					this.UpdateAnimationProgress(!this._SelfAnimateSettings._Enabled);
				}
			}
		}

		public float TargetProgress
		{
			get
			{
				return (this.Direction == AnimationDirection.Forward) ? 1f : 0f;
			}
		}

		/// <summary>
		/// Disabling the component stops Update, and that is what halts self-animation.
		/// </summary>
		public bool IsAnimationRunning
		{
			get
			{
				return this.enabled;
			}

			private set
			{
				this.enabled = value;
			}
		}

		public void PlayForward(OnFinishedDelegate callback)
		{
			this._OnFinishCallback = callback;
			this.Direction = AnimationDirection.Forward;
		}

		public void PlayForward()
		{
			this._OnFinishCallback = null;
			this.Direction = AnimationDirection.Forward;
		}

		public void PlayReverse(OnFinishedDelegate callback)
		{
			this._OnFinishCallback = callback;
			this.Direction = AnimationDirection.Reverse;
		}

		public void PlayReverse()
		{
			this._OnFinishCallback = null;
			this.Direction = AnimationDirection.Reverse;
		}

		[ContextMenu("Reset To Beginning")]
		public void ResetToBeginning()
		{
			this.Progress = 0f;
		}

		[ContextMenu("Reset To End")]
		public void ResetToEnd()
		{
			this.Progress = 1f;
		}

		protected abstract void UpdateAnimation(float progress);

		protected void OnDestroy()
		{
			// If the object is destroyed mid-animation, the external event still fires once, and
			// the one-shot callback is dropped without running.
			if (IsAnimationRunning && this._OnFinished != null)
			{
				this._OnFinished();
				this._OnFinished = null;
				this._OnFinishCallback = null;
			}
		}

		protected void Update()
		{
			if (Application.isPlaying && this._SelfAnimateSettings._Enabled == true)
			{
				float deltaTime = this._SelfAnimateSettings._UseUnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime;
				// For example, a Duration of 0.5 s and a 0.02 s frame give a step of 0.04, so a
				// full run takes 25 frames.
				float animationPartTimeStep = deltaTime / this._SelfAnimateSettings._Duration;

				this._Progress += (this._Direction == AnimationDirection.Forward) ? animationPartTimeStep : -animationPartTimeStep;

				UpdateAnimationProgress(true);
			}
		}

		protected void OnDidApplyAnimationProperties()
		{
			// Runs after Unity's animation system writes serialized fields, so animated progress
			// is clamped and applied just like a property write.
			UpdateAnimationProgress(!this._SelfAnimateSettings._Enabled);
		}

		protected void UpdateAnimationProgress(bool canFinish)
		{
			// For example, Forward at 0.98 plus a step of 0.04 gives 1.02, which is clamped to 1.
			// That equals TargetProgress, so the component disables itself and the callbacks fire.
			this._Progress = Mathf.Clamp01(this._Progress);

			if (Application.isPlaying)
			{
				// In edit mode the enabled flag is left alone and no callbacks fire; only the pose
				// is applied.
				this.IsAnimationRunning = !canFinish || (this.Progress != this.TargetProgress);
			}

			UpdateAnimation();

			// If animation is finished
			if (Application.isPlaying && (this.IsAnimationRunning == false))
			{
				// Play external event
				if (this._OnFinished != null)
				{
					this._OnFinished();
				}

				// Play anonymous event callback
				if (this._OnFinishCallback != null)
				{
					this._OnFinishCallback();
					this._OnFinishCallback = null;
				}
			}
		}

		protected void UpdateAnimation()
		{
			UpdateAnimation(this.Progress);
		}
	}
}
