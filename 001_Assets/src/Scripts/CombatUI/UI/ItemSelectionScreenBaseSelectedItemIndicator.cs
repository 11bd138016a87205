/*
 * The icon shown in a selected slot for a chosen item. It displays the item data, records whether
 * it is selected, and fades in and out through the animator's "visible" bool. It reports unselect
 * clicks and selection changes through two delegate fields. The transition handler drives it
 * through ISelectedIndicator and follows its SpringTransformTransition while it slides between
 * slots. SetSlot places it on a slot, snapping there the first time after Initialize and animating
 * from the old position on later moves.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    [RequireComponent(typeof(SpringTransformTransition))]
    [RequireComponent(typeof(Animator))]
    public class ItemSelectionScreenBaseSelectedItemIndicator : MonoBehaviour, ItemSelectionScreenBaseIndicatorTransitionHandler.ISelectedIndicator
    {
        #region CLASS_DATA
        private const string TAG = "ItemSelectionScreenBaseSelectedItemIndicator: ";

        private NewRequiredComponentsWithID _NewComponentsWithID = null;

        #region ANIMATION
        #region CLASSES
        [System.Serializable]
        private class AnimatorController : GUIAnimatorControllerBase
        {
            public GUIAnimatorBoolProperty _Visible = new GUIAnimatorBoolProperty("visible");

            protected override void RegisterProperties()
            {
                AddProperty(_Visible);
            }
        }

        #endregion //CLASSES

        #endregion //ANIMATION
        //*****//

        #region INSPECTOR VARIABLES
        [SerializeField]
        [RequiredComponentID(typeof(GuiDataComponentBase), true)]
        private string _IndicatedItemGuiDataComponentID = "indicated_item_gui_data";

        private GuiDataComponentBase _IndicatedItemGuiData = null;

        [RequiredComponentID(typeof(Button), true)]
        [SerializeField]
        protected string _UnselectButtonComponentId = "unselect_button";
        private Button _UnselectButton = null;

        #region ANIMATION
        [SerializeField]
        private AnimatorController _AnimatorController = new AnimatorController();

        #endregion //ANIMATION
        //*****//

        #endregion //INSPECOR_VARIABLES

        #endregion //CLASS_DATA

        #region PROPERTIES
        //////////////////////
        //// ANIMATION //////
        ////////////////////

        void ItemSelectionScreenBaseIndicatorTransitionHandler.ISelectedIndicator.SetIndicatorSelected(bool selected)
        {
            // Unlike the available-list entry, which shows itself selected when disabled, here the
            // GUI data's selected look matches IsSelected. Listeners are told after the state is
            // updated, so they read the new IsSelected.
            IsSelected = selected;

            if (SelectableItemGuiData != null)
                SelectableItemGuiData.SetSelected(IsSelected);

            if (_OnSelectionStateChanged != null)
                _OnSelectionStateChanged(this);
        }

        void ItemSelectionScreenBaseIndicatorTransitionHandler.ISelectedIndicator.SetIndicatorVisible(bool visible)
        {
            _AnimatorController._Visible.SetValue(visible);
        }

        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                return _NewComponentsWithID;
            }
        }

        private void UpdateComponentsWithID()
        {
            _IndicatedItemGuiData = NewComponentsWithID.GetRegisteredComponent<GuiDataComponentBase>(_IndicatedItemGuiDataComponentID);
            _UnselectButton = NewComponentsWithID.GetRegisteredComponent<Button>(_UnselectButtonComponentId);
        }

        /// <summary>
        /// Set in Initialize, so it is null until then; the transition handler's copy subscribes to
        /// its update event.
        /// </summary>
        public SpringTransformTransition SlotTransitionAnimation { get; private set; }

        /////////////////////
        public bool IsSelected { get; private set; }

        /// <summary>
        /// Reads the GUI data component's Data, so it reflects whatever Initialize last passed to
        /// SetData.
        /// </summary>
        public object IndicatedObject { get { return _IndicatedItemGuiData.Data; } }

        protected ISelectableUI SelectableItemGuiData { get { return _IndicatedItemGuiData as ISelectableUI; } }

        private RectTransform RectTransform { get { return transform.GetRectTransform(); } }

        /////////////////////
        //// ANIMATION //////
        /////////////////////

        public delegate void OnUnselectButtonClickedDelegate(ItemSelectionScreenBaseSelectedItemIndicator selectedItemIndicator);
        public OnUnselectButtonClickedDelegate _OnUnselectButtonClicked = null;

        public delegate void OnSelectionStateChangedDelegate(ItemSelectionScreenBaseSelectedItemIndicator selectedItemIndicator);
        public OnSelectionStateChangedDelegate _OnSelectionStateChanged = null;

        #endregion

        #region METHODS

        /////////////////////
        //// ANIMATION //////
        /////////////////////

        // initialize the indicator
        public void Initialize(object availableItemData)
        {
            // Outside play mode the references are resolved here because in play mode Awake has
            // already done it; in play mode the GUI data is instead reset to unselected below.
            if (Application.isPlaying == false)
                UpdateComponentsWithID();

            SlotTransitionAnimation = gameObject.GetComponent<SpringTransformTransition>();

            _IndicatedItemGuiData.SetData(availableItemData);

            if (Application.isPlaying && SelectableItemGuiData != null)
                SelectableItemGuiData.SetSelected(false);

			// Cleared so the next SetSlot snaps straight to its slot instead of animating, and the
			// icon starts out hidden.
			_IsMovedToSlot = false;

			_AnimatorController._Visible.SetValue(false);
        }

		bool _IsMovedToSlot = false;
		/// <summary>
		/// On the first call after Initialize the icon is moved onto the slot and stays there, with
		/// the spring's destination at the same place. On later calls the new local position is
		/// recorded, the old one restored, and the spring's destination set to the new one.
		/// Example: an icon at (0,0) moved to a slot at (100,0) stays at (0,0) with destination
		/// (100,0).
		/// </summary>
		public void SetSlot(SelectedIndicatorSlot parentSlot)
		{
            Vector3 before = RectTransform.localPosition;
            RectTransform.MirrorTransform(parentSlot.UnitIconParent);
            Vector3 after = RectTransform.localPosition;

            if (_IsMovedToSlot == false)
            {
				_IsMovedToSlot = true;
            }
            else
            {
                RectTransform.localPosition = before;
            }

            SlotTransitionAnimation.TransitionLocalPosition = true;
            SlotTransitionAnimation.DestinationPosition = after;
		}

        /// <summary>
        /// Called from the animator when the fade-out ends; it sets the visible bool back to false.
        /// </summary>
        public void Animator_OnFadedOut()
        {
			_AnimatorController._Visible.SetValue(false);
        }
		protected void Awake()
        {
            // References must be resolved before the listener is added below. The listener is
            // added only once, so Initialize can be rerun without duplicating it.
            UpdateComponentsWithID();

            _AnimatorController.Initialize(gameObject.GetComponent<Animator>());
            _UnselectButton.onClick.AddListener(OnUnselectButtonClicked);
        }

        private void OnUnselectButtonClicked()
        {
            // Only reports the click; IsSelected is not changed here.
            if (_OnUnselectButtonClicked != null)
                _OnUnselectButtonClicked(this);
        }

        #endregion
    }
}
