/*
 * Shows an integer value and its maximum as a label, a filled image and/or an anchored
 * RectTransform. Setting Value, MinValue or MaxValue, or freezing units, recomputes the animation
 * speed from the remaining gap and reformats. With an animator, Format moves the displayed values
 * toward their targets only by the _AnimValueChange the animation writes, then clears it. Without
 * an animator, values jump straight to their targets. Frozen units are subtracted from the shown
 * target, and _OnAnimationFinished reports when the display reaches it.
 */
namespace Our.UI
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	public class StatusBarIntegerValueIndicatorUI : MonoBehaviour
	{
		private const string TAG = "StatusBarIntegerValueIndicatorUI: ";

		/// <summary>
		/// Consumed and reset to zero in Format, so the animation must write it again each frame
		/// for the display to keep moving.
		/// </summary>
		[Tooltip("This value updates value (from currently displayed to target). " +
		"This propery should be used by animation to actually animate displayed value. " +
		"The bigger value is, the faster value changes.")]
		[SerializeField]
		public float
			_AnimValueChange;

		[SerializeField]
		private bool
			_InvertFilledRectTransformProgress;

		public delegate void OnAnimationFinishedDelegate(StatusBarIntegerValueIndicatorUI valueIndicator);
		public OnAnimationFinishedDelegate
			_OnAnimationFinished;

		[Serializable]
		private class GuiObjects
		{
			[Tooltip("Label which indicates indicated value.")]
			[SerializeField]
			public Text
				_ValueLabel;

			[Tooltip("Filled image to indicate current progress.")]
			[SerializeField]
			public Image
				_FilledImage;

			[Tooltip("Rect transform to be relativelly moved according current progress.")]
			[SerializeField]
			public RectTransform
				_FilledRectTransform;
		}

		[SerializeField]
		private GuiObjects
			_GuiObjects = new GuiObjects();

		[Serializable]
		private class AnimationConfig
		{
			[Tooltip("Set animator if value change should be animated fluently or leave it empty for instant update.")]
			[SerializeField]
			public Animator
				_Animator;

			[Tooltip("Name of boolean propery of animator which is used to indicate whether there is a value to be animated, i.e. there is difference between current and target values.")]
			[SerializeField]
			public string
				_AnimateValuePropertyName = "animate_value";

			[NonSerialized]
			public int
				_AnimateValuePropertyNameHash;

			[Tooltip("If checked, value animation configuration for hard currency will be used. If unchecked, general configuration will be used.")]
			[SerializeField]
			public bool
				_UseHardCurrencyConfiguration;

			[SerializeField]
			public bool
				_AnimateMaxValue = true;
		}

		[SerializeField]
		private AnimationConfig
			_AnimationConfig = new AnimationConfig();

		[SerializeField]
		private IntegerValueUIFormatter
			_ValueFormatter = new IntegerValueUIFormatter();

		/// <summary>
		/// Remembers the last result so _OnAnimationFinished fires only on the change from
		/// differing to matching.
		/// </summary>
		private bool
			_WasCurrentValueEqualToTarget = false;

		/// <summary>
		/// The target before frozen units are removed; the display aims at FrozenTargetValue
		/// instead.
		/// </summary>
		private int _TargetValue;
		public int Value
		{
			get
			{
				return _TargetValue;
			}
			set
			{
				if (this._TargetValue != value)
				{
					this._TargetValue = value;
					this.OnValueChanged();
				}
			}
		}

		public int FrozenValue { get; private set; } = 0;

		/// <summary>
		/// The value actually shown as target; Value 100 with 30 frozen gives 70.
		/// </summary>
		private int FrozenTargetValue
		{
			get
			{
				return this._TargetValue - this.FrozenValue;
			}
		}

		/// <summary>
		/// Displayed value as a float so it can step fractionally between integers while animating.
		/// </summary>
		private float
			_CurrentValue;

		private int
			_MinValue;

		public int MinValue
		{
			get
			{
				return _MinValue;
			}
			set
			{
				if (this._MinValue != value)
				{
					this._MinValue = value;
					this.OnValueChanged();
				}
			}
		}

		private int
			_TargetMaxValue;
		public int MaxValue
		{
			get
			{
				return this._TargetMaxValue;
			}
			set
			{
				if (this._TargetMaxValue != value)
				{
					this._TargetMaxValue = value;
					this.OnValueChanged();
				}
			}
		}

		private float
			_CurrentMaxValue;

		/// <summary>
		/// Freezing more than the unfrozen amount logs an error and clamps; Value 100, frozen 30,
		/// request 80 freezes 70, so the shown target becomes 0.
		/// </summary>
		public void FreezeValue(int valueToFreeze)
		{
			if (valueToFreeze > this.Value - this.FrozenValue)
			{
				Debug.LogError(TAG + StringExtensions.Format_("Trying to freeze {0} units while current value is {1} and currently frozen value is {2}!", valueToFreeze, this.Value, this.FrozenValue), this.gameObject);
				valueToFreeze = this.Value - this.FrozenValue;
			}

			this.FrozenValue += valueToFreeze;
			this.OnValueChanged();
		}

		/// <summary>
		/// Requests above the frozen amount are clamped to it after logging, so FrozenValue never
		/// goes below zero.
		/// </summary>
		public void UnfreezeValue(int valueToUnfreeze)
		{
			if (valueToUnfreeze > this.FrozenValue)
			{
				Debug.LogError(TAG + StringExtensions.Format_("Trying to unfreeze {0} units while currently frozen value is {1}!", valueToUnfreeze, this.FrozenValue), this.gameObject);
				valueToUnfreeze = this.FrozenValue;
			}

			this.FrozenValue -= valueToUnfreeze;
			this.OnValueChanged();
		}

		public bool IsAnimated()
		{
			return this._AnimationConfig._Animator != null;
		}

		/// <summary>
		/// Both the value and the maximum must match their targets for the display to count as
		/// settled.
		/// </summary>
		public bool IsCurrentValueEqualToTarget()
		{
			return Mathf.Approximately(this._CurrentValue, this.FrozenTargetValue) && Mathf.Approximately(this._CurrentMaxValue, this._TargetMaxValue);
		}

		/// <summary>
		/// Selects the hard-currency or general speed settings from the shared icon configuration.
		/// </summary>
		private CurrencyIconsUIConfiguration.ValueAnimationConfig ValueAnimationConfig
		{
			get
			{
				return _AnimationConfig._UseHardCurrencyConfiguration ? CurrencyIconsUIConfiguration.Get()._HardCurrencyValueAnimationConfig : CurrencyIconsUIConfiguration.Get()._CurrencyValueAnimationConfig;
			}
		}

		public void Format()
		{
			if (this.IsAnimated())
			{
				// The step size scales with the animation-driven factor, unscaled frame time, and
				// the speed computed in OnValueChanged.
				float animationSpeedRange = this._AnimValueChange * Time.unscaledDeltaTime * this._CurrentValueAnimationSpeed;
				this._AnimValueChange = 0.0f;

				this._CurrentValue = MathUtils.DeltaInterpolation(this._CurrentValue, this.FrozenTargetValue, animationSpeedRange);

				if (this._AnimationConfig._AnimateMaxValue)
				{
					this._CurrentMaxValue = MathUtils.DeltaInterpolation(this._CurrentMaxValue, this._TargetMaxValue, animationSpeedRange);
				}
				else
				{
					// If we should not animate max value, we should make sure that it is at target value.
					this._CurrentMaxValue = this._TargetMaxValue;
				}

				// The previous state is read before being overwritten, so the transition can be
				// detected below.
				var currentValueEqualToTarget = this.IsCurrentValueEqualToTarget();
				bool wasCurrentValueEqualToTarget = this._WasCurrentValueEqualToTarget;
				this._WasCurrentValueEqualToTarget = currentValueEqualToTarget;

				var animator = this._AnimationConfig._Animator;
				// The animator flag stays true while there is still a gap to close.
				animator.SetBool(this._AnimationConfig._AnimateValuePropertyNameHash, !currentValueEqualToTarget);

				if (currentValueEqualToTarget != wasCurrentValueEqualToTarget)
				{
					if (currentValueEqualToTarget)
					{
						if (this._OnAnimationFinished != null)
						{
							this._OnAnimationFinished.Invoke(this);
						}
					}
				}
			}
			else
			{
				// Without an animator the display jumps to its targets, and _OnAnimationFinished
				// is raised on every call.
				this._CurrentValue = this.FrozenTargetValue;
				this._CurrentMaxValue = this._TargetMaxValue;

				if (this._OnAnimationFinished != null)
				{
					this._OnAnimationFinished.Invoke(this);
				}
			}

			if (this._GuiObjects._ValueLabel != null)
			{
				_GuiObjects._ValueLabel.text = this._ValueFormatter.Format(this._CurrentValue, this._CurrentMaxValue);
			}

			// Stays 0 when the maximum is 0; when the maximum equals the minimum the bar is shown
			// full.
			var progressFactor = 0.0f;
			if (this._CurrentMaxValue != 0.0f)
			{
				if (Mathf.Approximately(this._CurrentMaxValue, this._MinValue))
				{
					progressFactor = 1.0f;
				}
				else
				{
					// Position between min and max, clamped to 0–1; min 0, max 200, current 50
					// gives 0.25.
					progressFactor = Mathf.Clamp01((float)(this._CurrentValue - this._MinValue) / (this._CurrentMaxValue - this._MinValue));
				}
			}
			if (this._GuiObjects._FilledImage != null)
			{
				this._GuiObjects._FilledImage.fillAmount = progressFactor;
			}

			if (this._GuiObjects._FilledRectTransform != null)
			{
				var anchorMin = this._GuiObjects._FilledRectTransform.anchorMin;
				var anchorMax = this._GuiObjects._FilledRectTransform.anchorMax;

				// When inverted, progress 0.25 places both anchors at x = 0.75.
				float newXPosition = this._InvertFilledRectTransformProgress ? (1.0f - progressFactor) : progressFactor;

				anchorMin.x = newXPosition;
				anchorMax.x = newXPosition;

				this._GuiObjects._FilledRectTransform.anchorMin = anchorMin;
				this._GuiObjects._FilledRectTransform.anchorMax = anchorMax;
			}
		}

		/// <summary>
		/// Recomputed on each change from the size of the gap still to close.
		/// </summary>
		private float _CurrentValueAnimationSpeed = 1.0f;

		/// <summary>
		/// Jumps to the targets; OnValueChanged then recomputes speed for a zero gap and redraws.
		/// </summary>
		public void FastForwardAnimation()
		{
			this._CurrentValue = this.FrozenTargetValue;
			this._CurrentMaxValue = this._TargetMaxValue;
			this.OnValueChanged();
		}

		protected void Awake()
		{
			// Hashes must exist before the first Format, which passes the hash to the animator.
			this.UpdateAnimationHashes();
			this.OnValueChanged();
		}

		protected void Start()
		{
			// The first shown value snaps to its target instead of animating from zero.
			this.FastForwardAnimation();
		}

		/// <summary>
		/// Called after the animator writes properties, so Format runs once per frame with the new
		/// _AnimValueChange.
		/// </summary>
		protected void OnDidApplyAnimationProperties()
		{
			this.Format();
		}

		protected void OnValueChanged()
		{
			// Speed comes from the distance still to cover; with max-value animation the faster of
			// the two speeds is used.
			this._CurrentValueAnimationSpeed = this.ValueAnimationConfig.CalculateSpeed(Mathf.Abs(this._CurrentValue - this.FrozenTargetValue));
			if (this._AnimationConfig._AnimateMaxValue)
			{
				this._CurrentValueAnimationSpeed = Mathf.Max(this._CurrentValueAnimationSpeed, this.ValueAnimationConfig.CalculateSpeed(Mathf.Abs(this._CurrentMaxValue - this._TargetMaxValue)));
			}
			this.Format();
		}

		private void UpdateAnimationHashes()
		{
			this._AnimationConfig._AnimateValuePropertyNameHash = Animator.StringToHash(this._AnimationConfig._AnimateValuePropertyName);
		}
	}
}
