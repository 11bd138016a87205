/*
 * Provides a draggable copy of a unit portrait that the player drops onto a creation slot.
 * Initialize names the copy, sets its sprites and records the home transform. OnBeginDrag and
 * OnDrag move the spring-driven transform under the pointer while keeping the grab offset.
 * OnEndDrag picks a target slot, then either springs to that slot and starts creating there or
 * springs back home. _IsActive is raised when a drag or AnimateToOriginalUnit starts. It is
 * lowered when the spring reports it has stopped, which also fires the finished-transition
 * trigger. Awake resolves the ID-registered components that every other method uses.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    [RequireComponent(typeof(DynamicScreenComponent))]
    public class UnitCreationStartByDragIndicator : ScreenComponentBase
    {
        private const string TAG = "UnitCreationStartByDragIndicator: ";

        [RequiredComponentID(typeof(Animator), true)]
        [SerializeField]
        private string _AnimatorComponentID = "drag_indicator_animator";

        [RequiredComponentID(typeof(SpringTransformTransition), true)]
        [SerializeField]
        private string _SpringTransformTransitionComponentID = "drag_spring_transform_transition";

        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field name. An empty ID leaves the
        /// image null, and Initialize skips it.
        /// </summary>
        [FormerlySerializedAs("_SoldierImageComponentID")]
        [RequiredComponentID(typeof(UnityEngine.UI.Image), true)]
        [SerializeField]
        private string _UnitImageComponentID = string.Empty;

        [FormerlySerializedAs("_InjuredSoldierImageComponentID")]
        [RequiredComponentID(typeof(UnityEngine.UI.Image), true)]
        [SerializeField]
        private string _InjuredUnitImageComponentID = string.Empty;

        [SerializeField]
        private AnimatorController _AnimatorController = new AnimatorController();

        private IUnitCreationDataHandler _UnitCreationDataHandler;
        private UnitCreationSlotParent _UnitCreationSlotParent;
        /// <summary>
        /// Gates OnDrag, OnEndDrag and the finished-transition trigger; set at drag start, cleared
        /// when the spring stops.
        /// </summary>
        private bool _IsActive;
        /// <summary>
        /// Pointer position minus object position at grab time, subtracted on every drag so the
        /// object does not jump to the pointer.
        /// </summary>
        private Vector3 _DraggingPositionOffset = Vector3.zero;
        /// <summary>
        /// Home transform; its position is where drags start and where failed drops spring back to.
        /// </summary>
        private Transform _Parent;

        private Animator _Animator;
        private SpringTransformTransition _SpringTransformTransition;
        private UnityEngine.UI.Image _UnitImage;
        private UnityEngine.UI.Image _InjuredUnitImage;

        protected void UpdateComponentsWithID()
        {
            _Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
            _SpringTransformTransition = NewComponentsWithID.GetRegisteredComponent<SpringTransformTransition>(_SpringTransformTransitionComponentID);
            if (!_UnitImageComponentID.IsEmptyOrNull())
            {
                _UnitImage = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Image>(_UnitImageComponentID);
            }

            if (!_InjuredUnitImageComponentID.IsEmptyOrNull())
            {
                _InjuredUnitImage = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Image>(_InjuredUnitImageComponentID);
            }
        }

        /// <summary>
        /// The moved object is the spring component's transform, which need not be this component's
        /// own transform.
        /// </summary>
        private Transform DraggedTransform { get { return _SpringTransformTransition.transform; } }

        public void Initialize(IUnitCreationDataHandler unitCreationDataHandler, Transform parent)
        {
            _UnitCreationDataHandler = unitCreationDataHandler;
            // Names the GameObject after the unit type ID.
            name = unitCreationDataHandler.GameDataTypeID;
            _Parent = parent;
            DraggedTransform.position = _Parent.position;
            if (_UnitImage != null)
            {
                _UnitImage.sprite = unitCreationDataHandler.ProfileSprite;
            }

            if (_InjuredUnitImage != null)
            {
                _InjuredUnitImage.sprite = unitCreationDataHandler.InjuredSprite;
            }
        }

        /// <summary>
        /// Starts the object at from and springs it home, firing the start and return triggers
        /// together; _IsActive lets the finish trigger fire when the spring stops.
        /// </summary>
        public void AnimateToOriginalUnit(Transform from)
        {
            DraggedTransform.position = from.position;
            _SpringTransformTransition.SetWorldDestination(_Parent.transform.position);
            _AnimatorController._OnStartedDragging.SetTrigger();
            _AnimatorController._OnFinishedDraggingReturn.SetTrigger();
            _IsActive = true;
        }

        protected override void OnSetParentScreen(ScreenBase parentScreen)
        {
            base.OnSetParentScreen(parentScreen);
            _UnitCreationSlotParent = parentScreen.gameObject.GetComponentInChildren<UnitCreationSlotParent>();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            Vector3 worldPos;
            // When the pointer cannot be projected onto the rect's plane, nothing is set up and
            // the drag is not started here.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(DraggedTransform.GetRectTransform(), eventData.position, eventData.pressEventCamera, out worldPos))
            {
                // Halts any running spring so it does not pull against the pointer.
                _SpringTransformTransition.Stop();

                DraggedTransform.position = _Parent.position;
                // Example: pointer at (5,3,0) and home at (4,1,0) give an offset of (1,2,0); a
                // later pointer at (9,7,0) places the object at (8,5,0).
                _DraggingPositionOffset = worldPos - (Vector3) DraggedTransform.position;
                _IsActive = true;
                _AnimatorController._OnStartedDragging.SetTrigger();
                // Moves the object last among its siblings so it draws above them.
                DraggedTransform.SetAsLastSibling();
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_IsActive)
            {
                Vector3 worldPos;
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(DraggedTransform.GetRectTransform(), eventData.position, eventData.pressEventCamera, out worldPos))
                {
                    _SpringTransformTransition.Stop();
                    DraggedTransform.position = worldPos - _DraggingPositionOffset;
                }
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_IsActive)
            {
                // Takes the nearest slot, but keeps it only if its squared distance in the dragged
                // object's local space is within the rect's squared diagonal. For a 100×60 rect
                // the limit is 13600, so a slot 110 units away (12100) is kept and one 120 away
                // (14400) is not.
                IUnitCreationSlot indicator = _UnitCreationSlotParent.FindClosestCreatedUnitIndicator(DraggedTransform.position);
                if (indicator != null)
                {
                    float distance = DraggedTransform.InverseTransformVector(indicator.transform.position - DraggedTransform.position).sqrMagnitude;
                    Rect rect = DraggedTransform.GetRectTransform().rect;
                    float maxDistance = rect.width * rect.width + rect.height * rect.height;
                    if (distance > maxDistance)
                    {
                        indicator = null;
                    }
                }

                // A slot that the handler refuses is treated like no slot at all.
                if (indicator != null && !_UnitCreationDataHandler.CanStartCreating(indicator.SlotIndex))
                {
                    indicator = null;
                }

                if (indicator == null)
                {
                    // Fallback: when the object overlaps the slot area, the first free slot is
                    // tried instead.
                    bool overlap = _UnitCreationSlotParent.OverlapsWithUnitIndicators(DraggedTransform.GetRectTransform());
                    int slotIndex = -1;
                    if (overlap)
                    {
                        slotIndex = _UnitCreationDataHandler.GetFirstFreeSlotIndex();
                    }

                    if (slotIndex.IsValidIndex() && _UnitCreationDataHandler.CanStartCreating(slotIndex))
                    {
                        indicator = _UnitCreationSlotParent.GetUnitIndicatorForSlot(slotIndex);
                    }
                    else
                    {
                        // No usable slot: spring home and play the return animation. If the object
                        // did overlap the slot area, the handler's StartCreating without a slot
                        // index is still called.
                        _SpringTransformTransition.SetWorldDestination(_Parent.transform.position);
                        _AnimatorController._OnFinishedDraggingReturn.SetTrigger();

                        if (overlap)
                        {
                            _UnitCreationDataHandler.StartCreating();
                        }
                    }
                }

                if (indicator != null)
                {
                    // Accepted slot: spring onto it and start creating there. _IsActive stays true
                    // until the spring stops.
                    _SpringTransformTransition.SetWorldDestination(indicator.transform.position);
                    _UnitCreationDataHandler.StartCreating(indicator.SlotIndex);
                    _AnimatorController._OnFinishedDraggingHeal.SetTrigger();
                }
            }
        }

        protected void Awake()
        {
            UpdateComponentsWithID();

            // Must follow UpdateComponentsWithID, because the controller needs the resolved
            // Animator.
            _AnimatorController.Initialize(_Animator);

            // Subscribes to spring updates so the end of any spring move can be detected.
            _SpringTransformTransition._OnSpringTransformTransitionUpdate += OnSpringTransformTransitionUpdate;

            base.Awake();
        }

        private void OnSpringTransformTransitionUpdate()
        {
            // Fires once per move: the flag is cleared here, so later updates after the spring has
            // stopped do nothing.
            if (!_SpringTransformTransition.IsTransitionRunning && _IsActive)
            {
                _IsActive = false;
                _AnimatorController._OnFinishedTransition.SetTrigger();
            }
        }

        /// <summary>
        /// Each property wraps an animator trigger named by its string, and RegisterProperties adds
        /// all four to the base controller.
        /// </summary>
        [Serializable]
        private class AnimatorController : GUIAnimatorControllerBase
        {
            public GUIAnimatorTriggerProperty _OnStartedDragging = new GUIAnimatorTriggerProperty("OnStartedDragging");
            public GUIAnimatorTriggerProperty _OnFinishedDraggingHeal = new GUIAnimatorTriggerProperty("OnFinishedDraggingHeal");
            public GUIAnimatorTriggerProperty _OnFinishedDraggingReturn = new GUIAnimatorTriggerProperty("OnFinishedDraggingReturn");
            public GUIAnimatorTriggerProperty _OnFinishedTransition = new GUIAnimatorTriggerProperty("OnFinishedTransition");

            protected override void RegisterProperties()
            {
                AddProperty(_OnStartedDragging);
                AddProperty(_OnFinishedDraggingHeal);
                AddProperty(_OnFinishedDraggingReturn);
                AddProperty(_OnFinishedTransition);
            }
        }
    }
}
