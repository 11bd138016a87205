/*
 * Selectable UI contract. The delegate passes the item and its flag, so one listener can tell
 * which item changed.
 */
using Our;
using UnityEngine;

namespace Our.UI {
    public delegate void OnSetSelectedUIDelegate(ISelectableUI selectableUI, bool select);

    public interface ISelectableUI {
        OnSetSelectedUIDelegate OnSetSelectedUI { get; set; }
        void SetSelected(bool selected);
    }
}
