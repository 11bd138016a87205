using UnityEngine;

namespace Our
{
	[ExecuteInEditMode]
	public class TransformTransitionWithScreenArea : ScreenTransitionBase
	{
		private const string TAG = "TransformTransitionWithScreenArea: ";

		private enum MoveDirection
		{
			LeftToRight, RightToLeft, TopToBottom, BottomToTop
		}

		[SerializeField]
		private MoveDirection _MoveDirection;

		[Tooltip("Destination point we want to reach outside of this game object.")]
		[SerializeField]
		private Transform _DestinationTargetPoint;

		[Tooltip("Reference point inside this game object which should match destination point.")]
		[SerializeField]
		private Transform _ReferenceTargetPoint;

		[SerializeField]
		private Vector3 _DestinationTargetPointOffset = Vector3.zero;

		[SerializeField]
		private Vector3 _ReferenceTargetPointOffset = Vector3.zero;

		[Tooltip("Relative distance of start and end points of animation from target point. One unit is width/height of screen.")]
		[SerializeField]
		private float _EdgePointRelativeDistance = 1.0f;

		private Canvas _Canvas;

		private Vector3 _StartPoint;

		private Vector3 _EndPoint;

		/// <summary>
		/// Indexed by MoveDirection, so the enum order must match. x scales the horizontal edge and
		/// y the vertical edge.
		/// </summary>
		private readonly Vector2[] _DirectionModifiers = { new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, -1), new Vector2(0, 1) };

		protected void Awake()
		{
			UpdatePoints();
		}

		protected void Start()
		{
			if (Application.isPlaying)
			{
				ScreenResolutionWatcher.Get().OnScreenResolutionChanged += UpdatePoints;
			}
		}

		protected void OnEnable()
		{
			// Points are cached, so they are recomputed on enable and on resolution change only.
			UpdatePoints();
		}

		protected void OnDestroy()
		{
			// The base OnDestroy is hidden, not overridden, so it must be called here or its
			// finish handling would not run.
			base.OnDestroy();

			if (Application.isPlaying && ScreenResolutionWatcher.Get() != null)
			{
				ScreenResolutionWatcher.Get().OnScreenResolutionChanged -= UpdatePoints;
			}
		}

		protected override void UpdateAnimation(float progress)
		{
			transform.position = Vector3.Lerp(this._StartPoint, this._EndPoint, progress);
		}

		private void UpdatePoints()
		{
			// Get Canvas in parent if not set yet
			if (this._Canvas == null)
			{
				this._Canvas = GetComponentInParent<Canvas>();
			}

			// Get destination target transform if not set yet
			if (this._DestinationTargetPoint == null && this._Canvas != null)
			{
				this._DestinationTargetPoint = this._Canvas.transform;
			}

			// Get reference target transform if not set yet
			if (this._ReferenceTargetPoint == null)
			{
				this._ReferenceTargetPoint = transform;
			}

			// Without a Canvas in the parents, the points keep their previous values, zero at
			// first.
			if (this._Canvas != null)
			{
				// Get corners of half canvas view in direction of move direction
				Vector3[] corners = new Vector3[4];
				this._Canvas.transform.GetRectTransform().GetWorldCorners(corners);

				// GetWorldCorners order is bottom-left, top-left, top-right, bottom-right. This
				// averages the left and right edges into one full vertical edge vector. For an
				// unrotated 1920×1080 canvas at scale 1 it is (0,1080,0), and the next line gives
				// (1920,0,0).
				Vector3 cornersWidthHalf = (corners[1] - corners[0] + (corners[2] - corners[3])) * 0.5f;
				Vector3 cornersHeightHalf = (corners[3] - corners[0] + (corners[2] - corners[1])) * 0.5f;

				// Calculate destination and reference points with offsets
				Vector3 destinationPoint = this._DestinationTargetPoint.position + transform.TransformDirection(this._DestinationTargetPointOffset);
				Vector3 referencePoint = this._ReferenceTargetPoint.position + transform.TransformDirection(this._ReferenceTargetPointOffset);

				// Calculate offset between target reference point and this position
				Vector3 refToPos = transform.position - referencePoint;

				// Calculate animation middle point according to destination reference point and position offset
				Vector3 middlePoint = destinationPoint + refToPos;

				// Calculate relative width or height modifier according to move direction
				Vector2 relativeWidthOrHeight = this._DirectionModifiers[((int) this._MoveDirection)] * this._EdgePointRelativeDistance;

				// Update start point
				this._StartPoint = (middlePoint - cornersHeightHalf * relativeWidthOrHeight.x) - cornersWidthHalf * relativeWidthOrHeight.y;

				// Update end point
				this._EndPoint = (middlePoint + cornersHeightHalf * relativeWidthOrHeight.x) + cornersWidthHalf * relativeWidthOrHeight.y;
			}
		}
	}
}
