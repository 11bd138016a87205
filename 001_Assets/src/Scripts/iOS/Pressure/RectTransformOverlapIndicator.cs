/*
 * Shows or hides up to four edge indicators depending on how far a content rect extends past a
 * parent rect. Awake resolves the parent, content and indicator transforms through the
 * required-components-by-ID component. An indicator whose ID is empty is not looked up, and that
 * side is left alone. Start, OnEnable and any frame in which the content transform reports a
 * change recompute both bounds and toggle each indicator's game object.
 */
using UnityEngine;

namespace Our
{
    /// <summary>
    /// Enables overlap indicator if content's rect transform overlaps the parent's rect transform borders.
    /// </summary>
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class RectTransformOverlapIndicator : MonoBehaviour
    {
        private const string TAG = "RectTransformOverlapIndicator: ";
        [RequiredComponentID (typeof (RectTransform), true)]
        [SerializeField]
        private string _ParentComponentID = "overlap_indicator_parent";
        [SerializeField]
        [RequiredComponentID (typeof (RectTransform), true)]
        private string _ContentComponentID = "overlap_indicator_content";
        [RequiredComponentID (typeof (Transform), true)]
        [SerializeField]
        private string _LeftOverlapIndicatorComponentID = "left_overlap_indicator";
        [RequiredComponentID (typeof (Transform), true)]
        [SerializeField]
        private string _RightOverlapIndicatorComponentID = "right_overlap_indicator";
        [SerializeField]
        [RequiredComponentID (typeof (Transform), true)]
        private string _BottomOverlapIndicatorComponentID = "bottom_overlap_indicator";
        [SerializeField]
        [RequiredComponentID (typeof (Transform), true)]
        private string _TopOverlapIndicatorComponentID = "top_overlap_indicator";

        /// <summary>
        /// Rect tolerance before displaying visual indicator.
        /// Done in case rect transforms may have some numerical errors.
        /// </summary>
        [SerializeField]
        private float _Tolerance = 1f;

        private RectTransform _Parent;
        private RectTransform _Content;

        private Transform _LeftOverlapIndicator;
        private Transform _RightOverlapIndicator;
        private Transform _BottomOverlapIndicator;
        private Transform _TopOverlapIndicator;

        /// <summary>
        /// Reused by both bounds calculations to avoid allocating an array on each update; Bounds
        /// is a struct, so the parent result is kept even after the second call overwrites the
        /// array.
        /// </summary>
        private Vector3[] _CornersCache = new Vector3[4];
        private NewRequiredComponentsWithID _NewComponentsWithID;

        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }

                return _NewComponentsWithID;
            }
        }

        protected void UpdateComponentsWithID()
        {
            _Parent = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_ParentComponentID);

            _Content = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_ContentComponentID);

            // An empty or null ID leaves the indicator field null, and UpdateIndicators then
            // leaves that side's object as it is.
            if(!_LeftOverlapIndicatorComponentID.IsEmptyOrNull())
            {
                _LeftOverlapIndicator = NewComponentsWithID.GetRegisteredComponent<Transform>(_LeftOverlapIndicatorComponentID);
            }

            if(!_RightOverlapIndicatorComponentID.IsEmptyOrNull())
            {
                _RightOverlapIndicator = NewComponentsWithID.GetRegisteredComponent<Transform>(_RightOverlapIndicatorComponentID);
            }

            if(!_BottomOverlapIndicatorComponentID.IsEmptyOrNull())
            {
                _BottomOverlapIndicator = NewComponentsWithID.GetRegisteredComponent<Transform>(_BottomOverlapIndicatorComponentID);
            }

            if(!_TopOverlapIndicatorComponentID.IsEmptyOrNull())
            {
                _TopOverlapIndicator = NewComponentsWithID.GetRegisteredComponent<Transform>(_TopOverlapIndicatorComponentID);
            }
        }


        protected void Awake()
        {
            UpdateComponentsWithID();
        }

        protected void Start()
        {
            UpdateIndicators();
        }

        protected void OnEnable()
        {
            // Skips the update when the content lookup returned nothing; on the first activation
            // both this and Start update the indicators.
            if(_Content != null)
            {
                UpdateIndicators();
            }
        }

        protected void Update()
        {
            // Polls Unity's Transform.hasChanged flag on the content instead of recomputing every
            // frame.
            if(_Content.hasChanged)
            {
                UpdateIndicators();
            }
        }

        private void UpdateIndicators()
        {
            // Content bounds come from the relative-to-parent helper so that the two bounds can be
            // compared axis by axis.
            Bounds parentBounds = RectTransformExtensions.CalculateBounds(_Parent, _CornersCache);
            Bounds contentBounds = RectTransformExtensions.CalculateBoundsRelativeToParent(_Content, _Parent, _CornersCache);

            if(_LeftOverlapIndicator != null)
            {
                // Example: parent min.x 0, content min.x -5 and tolerance 1 give 0 - (-5) = 5 > 1,
                // which shows the left indicator; content min.x -0.5 gives 0.5 and hides it.
                _LeftOverlapIndicator.gameObject.SetActive(parentBounds.min.x - contentBounds.min.x > _Tolerance);
            }

            if(_RightOverlapIndicator != null)
            {
                // Right and top subtract the parent's max from the content's max, so on every side
                // a positive difference means the content sticks out.
                _RightOverlapIndicator.gameObject.SetActive(contentBounds.max.x - parentBounds.max.x > _Tolerance);
            }

            if(_BottomOverlapIndicator != null)
            {
                _BottomOverlapIndicator.gameObject.SetActive(parentBounds.min.y - contentBounds.min.y > _Tolerance);
            }

            if(_TopOverlapIndicator != null)
            {
                _TopOverlapIndicator.gameObject.SetActive(contentBounds.max.y - parentBounds.max.y > _Tolerance);
            }
        }
    }
}
