/*
 * A Button that reports each visual state transition to a single public callback. It also exposes
 * its own copy of the selection state and the animation trigger name configured for each state.
 * Unity's state is converted to the local enum by numeric value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Button with state change callback.
	/// </summary>
	public class ButtonWithExposedState : Button
	{
		#region Consts

		private const string TAG = "ButtonWithExposedState: ";

		#endregion

		#region Nested classes, enums, structs

		/// <summary>
		/// ConvertSelectionState casts through int. A member therefore matches Unity's state only
		/// where both enums give it the same numeric value.
		/// </summary>
		public new enum SelectionState
		{
			Normal,
			Highlighted,
			Pressed,
			Disabled,
		}

		public delegate void OnSelectionStateChangedDelegate(ButtonWithExposedState button, SelectionState selectionState);

		#endregion


		#region Member variables
		
		public OnSelectionStateChangedDelegate _OnSelectionStateChanged;
		
		#endregion
		
		#region Properties
		
		public SelectionState CurrentSelectionState
		{
			get
			{
				return ConvertSelectionState(base.currentSelectionState);
			}
		}
		
		#endregion
		

		#region Public methods

		public string GetAnimationTrigger(SelectionState selectionState)
		{
			switch (selectionState) {
				
			case SelectionState.Normal:
				return animationTriggers.normalTrigger;
			case SelectionState.Highlighted:
				return animationTriggers.highlightedTrigger;
			case SelectionState.Pressed:
				return animationTriggers.pressedTrigger;
			case SelectionState.Disabled:
				return animationTriggers.disabledTrigger;
			}

			// A value outside the four named states maps to an empty trigger name.
			return string.Empty;
		}

		#endregion

		#region Protected methods

		protected static SelectionState ConvertSelectionState(Selectable.SelectionState selectionState)
		{
			return (SelectionState)(int)selectionState;
		}
		
		protected override void DoStateTransition(Selectable.SelectionState newSelectionState, bool instant)
		{
			// The base transition is applied before the listener runs, so the button's own visuals
			// have already changed when the callback fires.
			base.DoStateTransition (newSelectionState, instant);
			
			if (_OnSelectionStateChanged != null) {
				
				_OnSelectionStateChanged(this, ConvertSelectionState(newSelectionState));
			}
		}
        
		#endregion
	}

}
