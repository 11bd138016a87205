/*
 * Plays a separately referenced Animator in step with a button's visual state. It registers on the
 * sibling ButtonWithExposedState and sets the trigger that the button maps to each new state. With
 * no Animator assigned, nothing is played.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Used for displaying separate Animator in reaction to unity event by button.
	/// </summary>
	[RequireComponent(typeof(ButtonWithExposedState))]
	public class ButtonDrivenSeparateAnimator : MonoBehaviour
	{
		#region Consts

		private const string TAG = "ButtonDrivenSeparateAnimator: ";

		#endregion


		#region Inspector variables
		
		[SerializeField]
		private Animator _Animator;

		#endregion


		#region Protected methods

		protected void Awake() 
		{
			ButtonWithExposedState buttonWithExposedState = GetComponent<ButtonWithExposedState>();

			// This is an assignment, not +=, so it replaces any listener already set on the
			// button. Each button therefore drives one listener only.
			buttonWithExposedState._OnSelectionStateChanged = OnSelectionStateChanged;
		}

		#endregion
	

		#region Private methods
		
		private void OnSelectionStateChanged(ButtonWithExposedState button, ButtonWithExposedState.SelectionState selectionState)
		{
			if (_Animator != null) 
			{
				_Animator.SetTrigger(button.GetAnimationTrigger(selectionState));
			}
		}
		#endregion
		
	}
}
