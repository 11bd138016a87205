using UnityEngine;

namespace Our
{
	/// <summary>
	/// Base component for building tutorials.
	/// </summary>
	public abstract class TutorialActionBase : MonoBehaviour
	{

		#region Enums, Structs, Classes
	
		/// <summary>
		/// Current tutorial state.
		/// </summary>
		public enum ActionState
		{
			None,
			InProgress,
			Succeeded,
			Failed
		}

		/// <summary>
		/// Describes action states
		/// </summary>
        public delegate void OnTutorialActionStateChangedDelegate();

		#endregion

		
		#region Consts

		private const string TAG = "TutorialActionBase: ";

		#endregion

			
		#region Inspector variables

		/// <summary>
		/// The flow controller follows this target only when the action ends Succeeded. Without
		/// one, the next sibling action runs.
		/// </summary>
		[Tooltip("If not default (NONE) this action will end with forced success state allowing the tutorial to go deterministically to the forced success action.")]
		[SerializeField]
		protected TutorialActionBase _EnforcedOnSucceededAction;
		
		[Tooltip("If not default (NONE) this action will end with forced failed state allowing the tutorial to go deterministically to the forced failed action.")]
		[SerializeField]
		private TutorialActionBase _EnforcedOnFailedAction;
        
		#endregion	
		
			
		#region Member variables

        public OnTutorialActionStateChangedDelegate OnStateChanged = null;
		
		private ActionState _CurrentState = ActionState.None;

		#endregion


		#region Properties
	
		/// <summary>
		/// Current state of this action.
		/// </summary>
		public ActionState CurrentState
		{
			get {
				return _CurrentState;
			}
			set {

				// The field is assigned before OnStateChanged runs, so handlers already see the
				// new state. Setting the current state again raises nothing.
				bool isNew = value != _CurrentState;
				
				_CurrentState = value;

				if (isNew) {

					if (OnStateChanged != null) {

						OnStateChanged();
					}
				}
			}
		}

		/// <summary>
		/// Enforced success action.
		/// </summary>
		public TutorialActionBase EnforcedOnSucceededAction
		{
			get {
				return _EnforcedOnSucceededAction;
			}
		}

		/// <summary>
		/// Enforced fail action.
		/// </summary>
		public TutorialActionBase EnforcedOnFailedAction
		{
			get {
				return _EnforcedOnFailedAction;
			}
		}

		#endregion
			

		#region Protected methods

		/// <summary>
		/// Called when this.enabled == true.
		/// </summary>
		protected virtual void OnEnable()
		{
		}

        /// <summary>
        /// Called when this.enabled == false.
        /// </summary>
        protected virtual void OnDisable()
        {
        }

        /// <summary>
        /// Sets the state, as the actions that report through SetState expect.
        /// </summary>
        protected virtual void SetState(ActionState state)
        {
            // Goes through the property so OnStateChanged fires only on a real change.
            CurrentState = state;
        }

		#endregion
	}
}
