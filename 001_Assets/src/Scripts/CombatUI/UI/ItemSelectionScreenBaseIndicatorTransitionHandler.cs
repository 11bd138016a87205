/*
 * Animates an item icon moving from its entry in an available-items list to its selected slot and
 * back. The instance on the real entry clones its own GameObject into a hidden copy under a given
 * parent. Select and Unselect on the original update the paired slot icon and then forward to the
 * copy, which turns on, sets start and end positions on its TransformTransition and fires an
 * animator trigger. Animation events call the Animator_ methods to toggle the original entry's
 * selectability and fade the slot icon in. The copy follows a moving slot by listening to the
 * slot's spring transition, and Initialize has to run on the original before either direction is
 * started.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent(typeof(TransformTransition))]
    [RequireComponent(typeof(Animator))]
    public class ItemSelectionScreenBaseIndicatorTransitionHandler : MonoBehaviour
    {
		/// <summary>
		/// Implemented by the entry in the available list; the handler calls it to switch selection
		/// on or off and to reach the paired slot icon.
		/// </summary>
		public interface ISelectableIndicator
		{
			void SetSelectableIndicatorEnabled(bool enabled);

			ISelectedIndicator SelectedIndicator { get; }
		}

		/// <summary>
		/// Implemented by the icon in a selected slot. transform is satisfied by
		/// Component.transform, and SlotTransitionAnimation lets the copy track the slot while it
		/// moves.
		/// </summary>
		public interface ISelectedIndicator
		{
			Transform transform { get; }

		    SpringTransformTransition SlotTransitionAnimation { get; }

		    void SetIndicatorSelected(bool selected);

			void SetIndicatorVisible(bool selected);
        }

        #region CLASS_DATA    
        private const string TAG = "ItemSelectionScreenBaseIndicatorTransitionHandler: ";
        //*****//
        #region ANIMATION
        private Animator _Animator = null;
        private TransformTransition _SelectedIconTransfromTransition = null;
		private ISelectableIndicator _SelectableIndicator = null;
		/// <summary>
		/// Non-null marks the original; SelectIndicatedItem and UnselectIndicatedItem branch on it
		/// to decide whether to forward to the copy or animate themselves.
		/// </summary>
		private ItemSelectionScreenBaseIndicatorTransitionHandler _AnimatedDuplica = null;

        #endregion //ANIMATION
        //*****//
        #region INSPECTOR VARIABLES
        #region ANIMATION
        #region CLASSES

        [System.Serializable]
        private class AnimatorController : GUIAnimatorControllerBase
        {
            /// <summary>
            /// The first trigger starts the flight to the slot icon and the second starts the
            /// flight back.
            /// </summary>
            public GUIAnimatorTriggerProperty _MoveToSelectedIcon = new GUIAnimatorTriggerProperty("move_to_selected_icon");
            public GUIAnimatorTriggerProperty _MoveFromSelectedIcon = new GUIAnimatorTriggerProperty("move_from_selected_icon");

            protected override void RegisterProperties()
            {
                AddProperty(_MoveToSelectedIcon);
                AddProperty(_MoveFromSelectedIcon);
            }
        }

        #endregion //CLASSES

        [SerializeField]
        private AnimatorController _AnimatorController = new AnimatorController();

        #endregion //ANIMATION
        //*****//

        #endregion //INSPECOR_VARIABLES

        #endregion //CLASS_DATA

        #region PROPERTIES
		private RectTransform RectTransform{ get { return transform.GetRectTransform(); } }
		
		private ISelectedIndicator SelectedIndicator { get{ return _SelectableIndicator.SelectedIndicator; } }
        #endregion //PROPERTIES

        #region METHODS
        #region ANIMATION

        // initialize the indicator
		public void Initialize(ISelectableIndicator parentItemIcon, Transform parentForDuplica)
        {
			// The original keeps its TransformTransition off; only the copy's transition is
			// enabled, so only the copy moves.
			InitializeBase(parentItemIcon);

			_SelectedIconTransfromTransition.enabled = false;

            // destroys the duplica if it already exists so we don't get a new one for every screen opening
            DestroyAnimatedDuplica();

			// create the duplica
			GameObject clone = Instantiate(gameObject);
			// Instantiate copies this GameObject with its handler, Animator and
			// TransformTransition. The copy is therefore set up with InitializeDuplica rather than
			// Initialize, placed under parentForDuplica, mirrored to this icon's RectTransform,
			// and kept hidden until a selection plays.
			_AnimatedDuplica = clone.GetOrAddComponent<ItemSelectionScreenBaseIndicatorTransitionHandler>() as ItemSelectionScreenBaseIndicatorTransitionHandler;
			_AnimatedDuplica.InitializeDuplica(_SelectableIndicator);

			_AnimatedDuplica.RectTransform.SetParent(parentForDuplica,  false);
			_AnimatedDuplica.RectTransform.MirrorTransform(RectTransform);
			_AnimatedDuplica.gameObject.SetActive(false);
		}

		// initialize the indicator duplica
		private void InitializeDuplica(ISelectableIndicator parentItemIcon)
		{
			// InitializeBase switches the transition off, so the copy turns it back on right
			// after.
			InitializeBase(parentItemIcon);

			_SelectedIconTransfromTransition.enabled = true;
			
			if(SelectedIndicator != null)
			{
				// Removing before adding keeps a single subscription if the copy is initialized
				// more than once.
				SelectedIndicator.SlotTransitionAnimation._OnSpringTransformTransitionUpdate -= OnSlotTransitionAnimationUpdate;
				SelectedIndicator.SlotTransitionAnimation._OnSpringTransformTransitionUpdate += OnSlotTransitionAnimationUpdate;
			}
		}

		// initialize the base for the indicator and the duplica
		private void InitializeBase(ISelectableIndicator parentItemIcon)
		{
			_SelectableIndicator = parentItemIcon;

            _SelectedIconTransfromTransition = gameObject.GetOrAddComponent<TransformTransition>() as TransformTransition;
            _SelectedIconTransfromTransition.enabled = false;
		}

        // move the selected indicator icon to the selected slot; called from animator or by the duplica
        public void SelectIndicatedItem()
        {
            // this is the parent - update the duplica
            if (_AnimatedDuplica != null)
            {
                // The copy is re-mirrored to this icon just before it flies, so the flight starts
                // from wherever the icon is at that moment.
                SelectedIndicator.SetIndicatorSelected(true);
                _AnimatedDuplica.RectTransform.MirrorTransform(RectTransform);
                _AnimatedDuplica.SelectIndicatedItem();
            }
            else  // this is the duplica - update transition
            {
                gameObject.SetActive(true);

                // The copy animates in world space: BeginValue is the icon's world position and
                // EndValue is the slot icon's world position. EndValue is refreshed again whenever
                // the slot's spring transition updates.
                _SelectedIconTransfromTransition.BeginValue = RectTransform.position;
                _SelectedIconTransfromTransition.TransitionLocalPosition = false;
                UpdateSelectedIconSlotPosition();

                _AnimatorController._MoveToSelectedIcon.SetTrigger();
            }
        }

        // move the selected indicator to its orignal position; called from animator or by the duplica
        public void UnselectIndicatedItem()
        {
            // this is the parent - update the duplica
            if (_AnimatedDuplica != null)
            {
                // The slot icon is unmarked and hidden at once while the copy flies back from it.
                // BeginValue is not reset here and keeps the value set by the last selection.
                SelectedIndicator.SetIndicatorSelected(false);
                SelectedIndicator.SetIndicatorVisible(false);
                _AnimatedDuplica.UnselectIndicatedItem();
            }
            else    // this is the duplica - update transition
            {
                gameObject.SetActive(true);
                UpdateSelectedIconSlotPosition();
                _AnimatorController._MoveFromSelectedIcon.SetTrigger();
            }
        }

		public void Animator_SetParentIconEnabled()
        {
			_SelectableIndicator.SetSelectableIndicatorEnabled(true);
		}

		public void Animator_SetParentIconDisabled()
		{
			_SelectableIndicator.SetSelectableIndicatorEnabled(false);
		}

        public void Animator_FinishedTransitionToSelectedIcon()
        {
        }

        IEnumerator Animator_FinishedTransitionFromSelectedIcon()
        {
			// Waits one frame, then hides the copy and re-enables selection on the entry, so the
			// entry becomes clickable again only after the return flight has finished.
			yield return null;

            // disable ourselves so the next time we can be enabled move to the selected icon position
            gameObject.SetActive(false);

			_SelectableIndicator.SetSelectableIndicatorEnabled(true);
        }

        public void Animator_FadeInSelectedIcon()
        {
			if(SelectedIndicator != null)
				SelectedIndicator.SetIndicatorVisible(true);
        }

        protected void Awake()
        {
            // The Animator is found or added, switched off, and handed to the controller wrapper
            // that sets its triggers.
            _Animator = gameObject.GetOrAddComponent<Animator>();
            _Animator.enabled = false;
            _AnimatorController.Initialize(_Animator);
        }

        protected void OnDestroy()
        {
            // SelectedIndicator reads through _SelectableIndicator, so that field is checked first
            // for a handler that was never initialized. Destroying the copy keeps it from
            // outliving the original.
            if (_SelectableIndicator != null && SelectedIndicator != null)
                SelectedIndicator.SlotTransitionAnimation._OnSpringTransformTransitionUpdate -= OnSlotTransitionAnimationUpdate;
            DestroyAnimatedDuplica();
        }

        private void UpdateSelectedIconSlotPosition()
        {
			_SelectedIconTransfromTransition.EndValue = SelectedIndicator.transform.GetRectTransform().position;
        }

        private void OnSlotTransitionAnimationUpdate()
        {
            UpdateSelectedIconSlotPosition();
        }

        public void DestroyAnimatedDuplica()
        {
            // The reference is cleared after destroying, so a second call does nothing.
            if (_AnimatedDuplica != null)
            {
                Destroy(_AnimatedDuplica.gameObject);
                _AnimatedDuplica = null;
            }
        }

        public void UpdateAnimatedIconPosition()
        {
            // Called on the original, this recomputes the copy's target position; it needs the
            // copy that Initialize creates.
            _AnimatedDuplica.UpdateSelectedIconSlotPosition();
        }
        #endregion //ANIMATION
        #endregion //METHODS
    }
}
