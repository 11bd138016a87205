/*
 * Base for tutorial steps placed under a TutorialFlowController. Each step's ActionState follows
 * its GameObject: enabling marks it Started and disabling resets it to NotInitialized. Subclasses
 * report outcomes through SetState, which notifies OnStateChanged listeners.
 */
namespace Our
{
    using UnityEngine;

    public abstract class TutorialActionBase: MonoBehaviour
    {
        private const string TAG = "TutorialActionBase: ";

        public enum ActionState : int
        {
            NotInitialized = 0,
            Started = 1,
            Succeeded = 2,
            Failed = 3
        }

        public delegate void OnTutorialActionStateChangedDelegate();

        [SerializeField] protected TutorialActionBase _EnforcedOnSucceededAction;
        [SerializeField] protected TutorialActionBase _EnforcedOnFailedAction;

        private TutorialActionBase.ActionState _CurrentState;

        /// <summary>
        /// Starts as a no-op delegate so SetState can invoke it without a null check; assigning
        /// null to it directly would make SetState throw.
        /// </summary>
        public TutorialActionBase.OnTutorialActionStateChangedDelegate OnStateChanged = new OnTutorialActionStateChangedDelegate(() =>
        {
            return;
        });


        public TutorialActionBase EnforcedOnSucceededAction
        {
            get { return _EnforcedOnSucceededAction; }
        }

        public TutorialActionBase EnforcedOnFailedAction
        {
            get { return _EnforcedOnFailedAction; }
        }

        public ActionState CurrentState
        {
            get { return _CurrentState; }
        }

        protected virtual void Awake()
        {
            _CurrentState = ActionState.NotInitialized;

            // Needs a parent transform, since transform.parent is null on a root object. A step
            // whose parent lacks an initialized controller deactivates itself, so it stays
            // NotInitialized.
            TutorialFlowController flowController = transform.parent.GetComponent<TutorialFlowController>();
            if (flowController == null || !flowController.Initialized)
            {
                gameObject.SetActive(false);
            }
        }

        protected virtual void OnEnable()
        {
            _CurrentState = ActionState.Started;
        }

        protected virtual void OnDisable()
        {
            _CurrentState = ActionState.NotInitialized;
        }

        protected virtual void SetState(ActionState state)
        {
            _CurrentState = state;

            OnStateChanged();
        }
    }
}
