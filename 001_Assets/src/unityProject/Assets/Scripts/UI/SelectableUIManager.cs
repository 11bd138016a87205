/*
 * Tracks one current ISelectableUI and sends every change through SetSelected, which refuses
 * nested changes. Registered selectables request changes through their OnSetSelectedUI event,
 * while Select, Unselect and disabling the component request them directly.
 * _OnBeforeSelectionChange may replace the candidate by reference. If the final candidate differs
 * from the current one, the old selection is deselected, the new one is selected, and then
 * _OnSelectionChanged fires.
 */
using UnityEngine;


namespace Our.UI
{
    public class SelectableUIManager : MonoBehaviour
    {
        private const string TAG = "SelectableUIManager: ";
        [Tooltip("Check to unselect selected object when component is disabled, false to keep selection unchanged.")]
        [SerializeField]
        private bool _UnselectWhenDisabled = true;

        /// <summary>
        /// Takes the candidate by ref, so a listener can substitute another one; setting it back to
        /// the current selection cancels the change.
        /// </summary>
        public delegate void OnBeforeSelectionChangeDelegate(ref ISelectableUI selectedUI);
        public delegate void OnSelectionChangedDelegate(ISelectableUI selectedUI);

        public OnBeforeSelectionChangeDelegate _OnBeforeSelectionChange;
        public OnSelectionChangedDelegate _OnSelectionChanged;

        public ISelectableUI CurrentlySelectedUI { get; private set; }

        /// <summary>
        /// Blocks a nested change started from a callback or from a selectable's SetSelected; the
        /// finally block clears it even when a callback throws.
        /// </summary>
        private bool _IsChangingSelectedObject;

        public void RegisterSelectableUI(ISelectableUI selectableUI)
        {
            // avoid double registration of callback!
            selectableUI.OnSetSelectedUI -= this.SetSelected;
            selectableUI.OnSetSelectedUI += this.SetSelected;
        }

        public void Select(ISelectableUI selectableUI)
        {
            SetSelected(selectableUI, true);
        }

        public void Unselect()
        {
            SetSelected(null, true);
        }

        protected void OnDisable()
        {
            if(_UnselectWhenDisabled)
            {
                SetSelected(null, true);
            }
        }

        private void SetSelected(ISelectableUI setSelectedUI, bool setSelected)
        {
            if(_IsChangingSelectedObject)
            {
                Debug.LogError(TAG + "Cannot change selected ui while another selected ui change is in progress!");
            }
            else
            {
                try
                {
                    _IsChangingSelectedObject = true;

                    ISelectableUI newSelectedUI = CurrentlySelectedUI;
                    // A true flag always targets the given UI, where null clears the selection. A
                    // false flag clears only when the given UI is the current one, so a deselect
                    // from any other element leaves the selection unchanged.
                    if(setSelected)
                    {
                        newSelectedUI = setSelectedUI;
                    }
                    else if(setSelectedUI == CurrentlySelectedUI)
                    {
                        newSelectedUI = null;
                    }

                    if(_OnBeforeSelectionChange != null) { _OnBeforeSelectionChange(ref newSelectedUI); }
                    if(newSelectedUI != CurrentlySelectedUI)
                    {
                        if(CurrentlySelectedUI != null) { CurrentlySelectedUI.SetSelected(false); }
                        CurrentlySelectedUI = newSelectedUI;
                        if(CurrentlySelectedUI != null) { CurrentlySelectedUI.SetSelected(true); }
                        if(_OnSelectionChanged != null) { _OnSelectionChanged(CurrentlySelectedUI); }
                    }
                }
                finally
                {
                    _IsChangingSelectedObject = false;
                }
            }
        }
    }
}
