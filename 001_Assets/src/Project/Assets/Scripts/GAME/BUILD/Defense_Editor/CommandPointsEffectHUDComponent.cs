/*
 * Animates a command-point popup. StartEffect stores the amount and restarts the transition
 * inherited from TutorialUITransitionsBase. OnEnable, which runs whenever the component is
 * enabled, writes the number and caches the background. UpdateTransition then fades the popup out
 * while it stretches and rises each step, and OnDisable restores the resting scale and position.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Our.UI;



namespace Our
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class CommandPointsEffectHUDComponent : TutorialUITransitionsBase
	{
		private const String TAG = "CommandPointsEffectHUDComponent: ";

		[RequiredComponentID(typeof(Text))]
		[SerializeField]
		protected string _CommandPointsTextID = "CommandPointsText";

		[SerializeField]
		[RequiredComponentID(typeof(Image))]
		protected string _CommandPointsBackgroundImageID = "CommandPointsBackground";

		[SerializeField]
		protected float _YScaleStrength = 4f;

		[SerializeField]
		protected float _YMoveDistance = 4f;

		int _CommandPointsAmmount;

		Image _CachedCommandPointsBackgroundImage;
		Text _CachedCommandPointsText;

		Color _CurrentColor;
		Vector3 _OriginalScale;

		void Awake()
		{
			_OriginalScale = transform.localScale;
			// Starts disabled so that OnEnable, which writes the text, cannot run before
			// StartEffect has set the amount.
			this.enabled = false;
		}

		public void StartEffect(int replenishedCommandPoints)
		{
			_CommandPointsAmmount = replenishedCommandPoints;

			RestartTransition();
		}

		protected override void OnEnable()
		{
			_CachedCommandPointsText = NewRequiredComponentsWithID.GetRegisteredComponent<Text>(this, _CommandPointsTextID);
			_CachedCommandPointsText.text = _CommandPointsAmmount.ToString();

			_CachedCommandPointsBackgroundImage = NewRequiredComponentsWithID.GetRegisteredComponent<Image>(this, _CommandPointsBackgroundImageID);
			_CurrentColor = _CachedCommandPointsBackgroundImage.color;
			// Only alpha is zeroed, so the background keeps its RGB; UpdateTransition overwrites
			// alpha on every step.
			_CurrentColor.a = 0f;

			base.OnEnable();
		}

		protected override void OnDisable()
		{
			// Returns the popup to the scale captured in Awake and to zero offset, so the next run
			// starts from rest.
			transform.localScale = _OriginalScale;
			transform.GetRectTransform().anchoredPosition = Vector2.zero;

			base.OnDisable();
		}

		protected override void UpdateTransition()
		{
			// The curve maps progress to lerp. For example, at lerp 0.25 with the default
			// strengths, alpha becomes 0.75, the Y scale grows by 1 (0.25 × 4) and the anchored Y
			// offset is 1.
			float lerp = _MoveFunction.Evaluate(_NormalizedPosition);
			float invLerp = 1f - lerp;

			_CurrentColor.a = invLerp;
			_CachedCommandPointsBackgroundImage.color = _CurrentColor;
			_CachedCommandPointsText.color = new Color(_CachedCommandPointsText.color.r, _CachedCommandPointsText.color.g, _CachedCommandPointsText.color.b, _CurrentColor.a);

			transform.localScale = new Vector3(_OriginalScale.x, _OriginalScale.y + lerp * _YScaleStrength, _OriginalScale.z);
			transform.GetRectTransform().anchoredPosition = new Vector2(0, lerp * _YMoveDistance);
		}
	}
}
