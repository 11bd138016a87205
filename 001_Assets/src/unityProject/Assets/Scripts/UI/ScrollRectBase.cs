/*
 * Drag-scrolls a content RectTransform inside this viewport. While dragging, the content follows
 * the pointer, and any move beyond the ideal position meets growing rubber-band resistance. After
 * release, Update smooth-damps the content toward the target that CalculateIdealAnchoredPosition
 * produces. The drag callbacks and Update share IsDragging, the drag start positions and
 * _TargetContentAnchoredPosition, and Update animates only while no drag is active. Subclasses
 * change the resting position by overriding CalculateIdealAnchoredPosition, OnDragFinished or
 * PostProcessNewContentAnchoredPosition.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace Our.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRectBase : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
    {
        private const string TAG = "ScrollRectBase: ";
        [SerializeField]
        private RectTransform _Content;
        [SerializeField]
        private bool _HorizontalScrolling = true;
        [SerializeField]
        private bool _VerticalScrolling = true;
        [SerializeField]
        private float _Elasticity = 0.1f;

        private RectTransform _ViewTransform;

        /// <summary>
        /// Scratch buffer of four corners, reused by every bounds calculation so that no array is
        /// allocated per call; subclasses pass it too.
        /// </summary>
        protected Vector3[] _Corners = new Vector3[4];

        private Vector2 _CursorStartPosition = Vector2.zero;
        /// <summary>
        /// Resting position the content eases toward while no drag is active; it is set in Start
        /// and whenever a drag finishes.
        /// </summary>
        protected Vector2 _TargetContentAnchoredPosition = Vector3.zero;

        /// <summary>
        /// Per-axis velocity carried between frames by Mathf.SmoothDamp; it is reset when the
        /// animation is fast-forwarded.
        /// </summary>
        private Vector2 _CurrentVelocity = Vector2.zero;

        private const PointerEventData.InputButton _DragButton = PointerEventData.InputButton.Left;

        protected RectTransform Content { get { return _Content; } }
        protected float Elasticity { get { return _Elasticity; } }
        protected RectTransform ViewTransform
        {
            get
            {
                if(_ViewTransform == null)
                {
                    _ViewTransform = transform.GetRectTransform();
                }
                return _ViewTransform;
            }
        }
        protected bool IsDragging { get; private set; }
        protected Vector2 ContentStartPosition { get; private set; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if(eventData.button == _DragButton && Content != null)
            {
                // The drag counts as started only when the pointer maps into the viewport's local
                // plane; otherwise IsDragging is false, and OnDrag and OnEndDrag ignore the
                // gesture.
                IsDragging = RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    ViewTransform,
                    eventData.position,
                    eventData.pressEventCamera,
                    out _CursorStartPosition);
                ContentStartPosition = Content.anchoredPosition;
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if(eventData.button == _DragButton && Content != null && IsDragging)
            {
                IsDragging = false;
                OnDragFinished();
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if(eventData.button == _DragButton && Content != null && IsDragging)
            {
                Vector2 cursorPosition;
                if(RectTransformUtility.ScreenPointToLocalPointInRectangle(
                       ViewTransform,
                       eventData.position,
                       eventData.pressEventCamera,
                       out cursorPosition))
                {
                    // The offset is measured from the press point and applied to the content
                    // position saved at drag start, so per-frame errors never build up.
                    Vector2 cursorOffset = cursorPosition - _CursorStartPosition;
                    SetNewContentAnchoredPosition(ContentStartPosition + cursorOffset);
                }
            }
        }

        /// <summary>
        /// Jumps straight to the target and clears the velocity, which leaves the next Update
        /// nothing to animate.
        /// </summary>
        public virtual void FastForwardMoveAnimation()
        {
            if(Content != null)
            {
                Content.anchoredPosition = _TargetContentAnchoredPosition;
                _CurrentVelocity = Vector2.zero;
            }
        }

        /// <summary>
        /// Lets subclasses end a drag without a pointer release, still computing a new resting
        /// target; it logs an error but carries on when no drag was active.
        /// </summary>
        protected void CancelDrag()
        {
            if(!IsDragging)
            {
                Debug.LogError("Expected dragging in progress!");
            }
            IsDragging = false;
            OnDragFinished();
        }

        protected virtual void OnDragFinished()
        {
            // The target is derived from where the content was released, and the smooth-damp in
            // Update starts from there.
            _TargetContentAnchoredPosition = CalculateIdealAnchoredPosition(Content.anchoredPosition);
        }

        protected void Awake()
        {
        }

        protected void Start()
        {
            // ensure rects have their final size at this point in order to be able to calculate whether scrolling is required and if yes how far.
            Canvas.ForceUpdateCanvases();
            _TargetContentAnchoredPosition = CalculateIdealAnchoredPosition(Content.anchoredPosition);
            FastForwardMoveAnimation();
        }

        protected void Update()
        {
            if(!IsDragging)
            {
                Vector2 newContentAnchoredPosition = Content.anchoredPosition;
                if(!newContentAnchoredPosition.Approximately(_TargetContentAnchoredPosition))
                {
                    for(int componentIdx = 0; componentIdx < 2; ++componentIdx)
                    {
                        float velocity = _CurrentVelocity[componentIdx];
                        // Each axis is damped separately, with Elasticity as the smoothing time
                        // and no speed limit. The velocity is copied out and back because
                        // SmoothDamp needs a ref variable and a Vector2 indexer cannot be passed
                        // by ref.
                        newContentAnchoredPosition[componentIdx] = Mathf.SmoothDamp(
                            newContentAnchoredPosition[componentIdx],
                            _TargetContentAnchoredPosition[componentIdx],
                            ref velocity,
                            Elasticity,
                            float.PositiveInfinity,
                            Time.unscaledDeltaTime);
                        _CurrentVelocity[componentIdx] = velocity;
                    }
                    Content.anchoredPosition = newContentAnchoredPosition;
                }
            }
        }

        protected void SetNewContentAnchoredPosition(Vector2 newContentAnchoredPosition)
        {
            // A disabled axis keeps the content's current coordinate, so only enabled axes follow
            // the pointer.
            if(!_HorizontalScrolling)
            {
                Vector2 currentContentPosition = Content.anchoredPosition;
                newContentAnchoredPosition.x = currentContentPosition.x;
            }

            if(!_VerticalScrolling)
            {
                newContentAnchoredPosition.y = Content.anchoredPosition.y;
            }

            Content.anchoredPosition = PostProcessNewContentAnchoredPosition(newContentAnchoredPosition);
        }

        protected virtual Vector2 PostProcessNewContentAnchoredPosition(Vector2 newContentAnchoredPosition)
        {
            // Any overshoot past the ideal position on each axis is passed through RubberDelta,
            // measured against the viewport size on that axis.
            Bounds viewportBounds = ViewTransform.CalculateBounds(_Corners);
            Vector2 idealPosition = CalculateIdealAnchoredPosition(newContentAnchoredPosition);
            Vector2 offsetOvershootingIdealPosition = newContentAnchoredPosition - idealPosition;
            offsetOvershootingIdealPosition.x = RubberDelta(offsetOvershootingIdealPosition.x, viewportBounds.size.x);
            offsetOvershootingIdealPosition.y = RubberDelta(offsetOvershootingIdealPosition.y, viewportBounds.size.y);
            return idealPosition + offsetOvershootingIdealPosition;
        }

        protected virtual Vector2 CalculateIdealAnchoredPosition(Vector2 newContentAnchoredPosition)
        {
            Bounds viewportBounds = ViewTransform.CalculateBounds(_Corners);
            Bounds contentBounds = Content.CalculateBoundsRelativeToParent(ViewTransform, _Corners);

            // Shifts the measured bounds by the proposed move, so the candidate position is
            // checked without moving the content.
            contentBounds.center += (Vector3)(newContentAnchoredPosition - Content.anchoredPosition);
            Vector2 idealOffset = Vector2.zero;

            for(int componentIndex = 0; componentIndex < 2; ++componentIndex)
            {
                if(viewportBounds.size[componentIndex] >= contentBounds.size[componentIndex])
                {
                    idealOffset[componentIndex] = (contentBounds.center - viewportBounds.center)[componentIndex];
                }
                else
                {
                    // Content larger than the viewport is corrected only when a gap opens at an
                    // edge. If its min edge lies inside, it is pulled to the viewport min;
                    // otherwise, if its max edge lies inside, it is pulled to the viewport max.
                    // Example: viewport min 0 and content min 30 give an offset of -30.
                    if(contentBounds.min[componentIndex] > viewportBounds.min[componentIndex])
                    {
                        idealOffset[componentIndex] = viewportBounds.min[componentIndex] - contentBounds.min[componentIndex];
                    }
                    else if(contentBounds.max[componentIndex] < viewportBounds.max[componentIndex])
                    {
                        idealOffset[componentIndex] = viewportBounds.max[componentIndex] - contentBounds.max[componentIndex];
                    }
                }
            }
            return newContentAnchoredPosition + idealOffset;
        }

        protected static float RubberDelta(float overStretching, float viewSize)
        {
            // The result grows with the overshoot but stays below viewSize. Example: an overshoot
            // of 100 and a viewSize of 400 give 100*0.55/400 = 0.1375, then 1 - 1/1.1375 ≈ 0.121,
            // times 400 ≈ 48.4.
            return (1 - (1 / ((Mathf.Abs(overStretching) * 0.55f / viewSize) + 1))) * viewSize * Mathf.Sign(overStretching);
        }
    }
}
