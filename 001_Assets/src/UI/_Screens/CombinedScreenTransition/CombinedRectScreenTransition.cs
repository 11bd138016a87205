/*
 * Moves a screen between two positions, each computed by its own TransitionData at an
 * inspector-set progress, blending them with the transition's progress. Awake gives both
 * TransitionData this transform and this component's UpdateAnimation.
 */
using UnityEngine;

namespace Our
{
	[ExecuteInEditMode]
	public class CombinedRectScreenTransition : ScreenTransitionBase
	{
		const string TAG = "CombinedRectScreenTransition: ";

		public RectScreenTransitionWithTargetTransforms.TransitionData FirstTransition { get { return _FirstTransition; } }
		public RectScreenTransitionWithTargetTransforms.TransitionData SecondTransition { get { return _SecondTransition; } }

		[SerializeField]
		[Range( 0, 1 )]
		float _FirstTransitionProgress;

		[SerializeField]
		[Range( 0, 1 )]
		float _SecondTransitionProgress;

		[SerializeField]
		RectScreenTransitionWithTargetTransforms.TransitionData _FirstTransition = new RectScreenTransitionWithTargetTransforms.TransitionData();

		[SerializeField]
		RectScreenTransitionWithTargetTransforms.TransitionData _SecondTransition = new RectScreenTransitionWithTargetTransforms.TransitionData();

		/// <summary>
		/// The two positions are recomputed on every call from the stored progress fields, not from
		/// progress. Progress 0 places the screen at the first position, 1 at the second, and 0.5
		/// halfway between.
		/// </summary>
		protected override void UpdateAnimation( float progress )
		{
			Vector3 relPos1 = _FirstTransition.CalculateRelativePosition( _FirstTransitionProgress );
			Vector3 relPos2 = _SecondTransition.CalculateRelativePosition( _SecondTransitionProgress );
			transform.localPosition = Vector3.Lerp( relPos1, relPos2, progress );
		}

		protected void Awake()
		{
			_FirstTransition.Initialize( transform, UpdateAnimation );
			_SecondTransition.Initialize( transform, UpdateAnimation );
		}
	}
}
