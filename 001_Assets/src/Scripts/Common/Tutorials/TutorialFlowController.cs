using UnityEngine;
using DalviVex;

namespace Our
{
	/// <summary>
	/// Manages all phases that tutorial has to go through.
	/// </summary>
	public class TutorialFlowController : MonoBehaviour
	{	
		#region Consts

		private const string TAG = "TutorialFlowController: ";
	
		#endregion
	
		#region Inspector variables
	
		[SerializeField]
		protected bool _EnableTutorial = true;
		
		#endregion

		#region Member variables
	
		//Current state
		protected static bool _TutorialRunning;
		/// <summary>
		/// _TutorialRunning is shared by all controllers. This flag is per instance and tells
		/// OnDisable whether save settings need restoring.
		/// </summary>
		private	bool _TutorialInProgress;

		protected TutorialActionBase _CurrentAction;
		protected TutorialActionBase[] _CachedActions;
	
		//Tutorial composition
		protected bool _Initialized = false;

		private	static OnSerializeSaveDataDelegate _OnSerializeSaveDataCallback = null;

		#endregion
	
		
		#region Properties

		public static bool TutorialRunning
		{
			get {
				return _TutorialRunning;
			}
			private set {
				_TutorialRunning = value;
            }
		}
		
		public bool Initialized 
		{
			get {
				return _Initialized;
			}
		}

		#endregion

		#region Protected methods
						
		/// <summary>
		/// Called when this.enabled == true.
		/// </summary>
		protected virtual void OnEnable()
		{
			UpdateActionsCache();
			
			// The action whose transform has sibling index 0 goes first.
			_CurrentAction = GetAction(0);
			
			// Every action starts inactive. Each one is switched on only when StartAction reaches
			// it.
			DisableAllActions();
        }

        /// <summary>
        /// Unity Start() method.
        /// </summary>
        protected virtual void Start()
        {
            _Initialized = true;   //Needed for tools
        }

        protected virtual void OnDisable()
        {
			_Initialized = false;   //Needed for tools

			// Read before FinishTutorial clears the flag.
			bool wasInProgress = _TutorialInProgress;

			FinishTutorial();

			if (wasInProgress) {

				//Enable processing of tutorial specific data as we are finished
				GameSaveController.Get ().SetWriteToCloudStorageEnabled (true);
				GameSaveController.Get ().StartSaveTimer ();
			}
        }

        
        private void Update()
		{
			//Check for possibility to start the tutorial
			if (_EnableTutorial && 
				!TutorialRunning && 
				CheckStartCondition()
				) {

				StartTutorial();
			}
		}

		/// <summary>
		/// Checks if tutorial can start.
		/// </summary>
		protected virtual bool CheckStartCondition()
		{
			return true;	
		}

		/// <summary>
		/// Called when tutorial starts
		/// </summary>
		private bool StartTutorial()
		{
			GameSaveController gsCtrl = GameSaveController.Get ();

			// Created once and kept in a static field. The result is ignored.
			if (_OnSerializeSaveDataCallback == null) {
				
				_OnSerializeSaveDataCallback = new OnSerializeSaveDataDelegate (
					
					delegate(GCRetCode result) {
					
					} 
				);
			}

			//Before we start writing to cloud, flush all save files
			gsCtrl.SerializeToCloudStorage(
				_OnSerializeSaveDataCallback
			);

			//Pause timer and all data save operation while tutorial is running
			GameSaveController.Get ().PauseSaveTimer ();
			// Cloud writes stay off until the tutorial ends or this component is disabled mid-run.
			GameSaveController.Get ().SetWriteToCloudStorageEnabled (false);

			TutorialRunning = true;

			_TutorialInProgress = true;

			//Show tutorial screen if any
			if (Our.UI.TutorialScreen.Get () != null) {
				
				Our.UI.TutorialScreen.Get().RequestScreenOpen();
			}
			
			// On the first call the current action is in None, so it gets started here.
			ProcessActionStateChange();

			return true;
		}

		/// <summary>
		/// Called when tutorial finishes.
		/// </summary>
		protected virtual void FinishTutorial()
		{
			//Hide tutorial screen if available
			if (Our.UI.TutorialScreen.Get () != null) {
				
				Our.UI.TutorialScreen.Get().RequestScreenClose();
			}

			if (_CurrentAction != null) {
				
				// Unsubscribed so later state changes of that action no longer drive this flow.
				_CurrentAction.OnStateChanged -= OnActionStateChanged;
			}
			
			//Disable all tutorial components
			DisableAllActions();
            
            // After finishing, Update will not start the tutorial again.
            _EnableTutorial = false;
			_CurrentAction = null;
			TutorialRunning = false;
			_TutorialInProgress = false;
		}
		

		#region Helper methods

		private void DisableAllActions()
		{
			if (_CachedActions == null) {
				
				return;
			}
			
			foreach (TutorialActionBase tab in _CachedActions) {
				
				SetActionActive(tab, false);				
			}
		}
		
		private void SetActionActive(TutorialActionBase tab, bool active)
		{
			tab.enabled = active;
			tab.gameObject.SetActive(active);
		}


		/// <summary>
		/// When tutorial finishes.
		/// </summary>
		protected virtual void OnTutorialFinished()
		{
		}
		
		#endregion
		

		#region Tutorial action handling
		
		protected void ProcessActionStateChange()
		{
			if (_CurrentAction == null) {
				
				//No tutorial object means that the tutorial is finished
				Debug.Log(TAG + "No action to process. Tutorial ended.");

				OnTutorialFinished ();
				
				FinishTutorial();

				//Enable processing of tutorial specific data as we are finished
				GameSaveController.Get ().SetWriteToCloudStorageEnabled (true);
				GameSaveController.Get ().StartSaveTimer ();

				return;
			}
			
			//Special case
			if (_CurrentAction is TutorialActionEnd) {
				
				//End object means that the tutorial is finished
				Debug.Log(TAG + "Tutorial ended.");

				OnTutorialFinished ();

				FinishTutorial();

				//Enable processing of tutorial specific data as we are finished
				GameSaveController.Get ().SetWriteToCloudStorageEnabled (true);
				GameSaveController.Get ().StartSaveTimer ();

				return;
			}
			
			// InProgress falls through: the flow waits for the action to report Succeeded or
			// Failed.
			if (_CurrentAction.CurrentState == TutorialActionBase.ActionState.None) {
				
				//Start this action
				StartAction(_CurrentAction);
				
			}
			else if (_CurrentAction.CurrentState == TutorialActionBase.ActionState.Succeeded ||
			         _CurrentAction.CurrentState == TutorialActionBase.ActionState.Failed) {
				
				// The next action must be found before StopAction, since the choice depends on the
				// current action's state.
				TutorialActionBase nextAction = GetNextAction(_CurrentAction);
				
				//Finish this processing step
				StopAction(_CurrentAction);
				
				// Recurses so an already finished next action is passed over at once. Depth grows
				// with each such action in a row.
				_CurrentAction = nextAction;
				
				//Try to process next action
				ProcessActionStateChange();
			}
		}

		
		/// <summary>
		/// Gets next action from action tree starting from root.
		/// </summary>
		/// <returns>The tutorial action or NULL if it's the end of tree.</returns>
		/// <param name="currentAction">Current action.</param>
		protected TutorialActionBase GetNextAction(TutorialActionBase currentAction)
		{
			if (currentAction == null) {
				
				return null;
			}
			
			// Enforced targets come before sibling order. For example, an action at sibling index
			// 2 that succeeds with no target leads to index 3.
			if (currentAction.CurrentState == TutorialActionBase.ActionState.Succeeded &&
			    currentAction.EnforcedOnSucceededAction != null) {
				
				return currentAction.EnforcedOnSucceededAction;
			}
			
			if (currentAction.CurrentState == TutorialActionBase.ActionState.Failed &&
			    currentAction.EnforcedOnFailedAction != null) {
				
				return currentAction.EnforcedOnFailedAction;
			}
			
			//Find out if there is any node after this one
			int tempCurrentSiblingIndex = currentAction.transform.GetSiblingIndex();
			int tempNextSiblingIndex = tempCurrentSiblingIndex + 1;
			
			TutorialActionBase retObj = GetAction(tempNextSiblingIndex);
			
			if (retObj == null) {
				
				Debug.Log(TAG + "No more actions available to process!");
				
				return null;
			}
			
			return retObj;
		}

		protected virtual void OnActionStateChanged()
		{
			//Go to next action
			ProcessActionStateChange();
		}

		protected void UpdateActionsCache()
		{
			// Passing true caches inactive action objects as well.
			_CachedActions = transform.GetComponentsInChildren<TutorialActionBase>(true);
		}



		protected void StartAction(TutorialActionBase action)
		{
			// The handler is removed again in StopAction or FinishTutorial.
			action.OnStateChanged += OnActionStateChanged;
			
			SetActionActive(action, true);
		}

		protected void StopAction(TutorialActionBase action)
		{
			action.OnStateChanged -= OnActionStateChanged;
			
			SetActionActive(action, false);
		}
		
		protected TutorialActionBase GetAction(int index)
		{
			// Sibling indexes are relative to each transform's own parent. If several cached
			// actions share an index, the first in GetComponentsInChildren order wins.
			foreach (TutorialActionBase tempTab in _CachedActions) {
				
				if (tempTab.transform.GetSiblingIndex() == index) {
					
					return tempTab;
				}
			}
			
			return null;
		}
		
		#endregion

		#endregion
	}
}
