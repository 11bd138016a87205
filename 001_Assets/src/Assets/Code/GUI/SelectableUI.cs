/*
 * Extension methods that select or unselect an ISelectableUI by invoking its OnSetSelectedUI
 * callback with the item itself and true or false; without a callback nothing is changed and an
 * error is logged.
 */
using UnityEngine;

namespace Our.UI
{
	public static class SelectableUIExtensions
	{
		private const string TAG = "SelectableUIExtensions: ";

        public static void Select(this ISelectableUI selectableUI)
        {
			if (selectableUI.OnSetSelectedUI != null)
	        {
		        selectableUI.OnSetSelectedUI (selectableUI, true);
	        }
	        else
	        {
		        Debug.LogError(TAG + "Cannot select!" );
	        }
        }

        public static void Unselect(this ISelectableUI selectableUI)
        {
			if (selectableUI.OnSetSelectedUI != null)
            {
		        selectableUI.OnSetSelectedUI (selectableUI, false);

	        }
	        else
	        {
		        Debug.LogError(TAG + "Cannot unselect!" );
	        }
        }
    }
}
