/*
 * Turns one retreat control into a two-step confirm. The first press swaps the retreat button for
 * a confirm button, which reverts on its own after a few seconds; a press on confirm ends the
 * mission. Both buttons are fetched by ID from the sibling NewRequiredComponentsWithID registry in
 * Awake. The delayed steps run through MonoBehaviour.Invoke by method name.
 */
using UnityEngine;
using UnityEngine.UI;
using Quanolix.Utility;

namespace Our
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class GameplayScreenRetreatGameButton : MonoBehaviour
    {
        private const string TAG = "GameplayScreenRetreatGameButton: ";

        #region GUI Component Names/References

        [SerializeField]
        [RequiredComponentID(typeof(Button))]
        private string _RetreatButtonComponentID = "retreat_button";

        [SerializeField]
        [RequiredComponentID(typeof(Button))]
        private string _ConfirmButtonComponentID = "confirm_button";


        private Button _RetreatButton;
        private Button _ConfirmButton;
        [SerializeField]
        protected int _ConfirmButtonDurationSeconds = 3;
        [SerializeField]
        protected int _EvaluationOnlyLoadMilitaryBaseDelay = 2;


        #endregion

        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if ( _NewComponentsWithID == null )
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }
                return _NewComponentsWithID;
            }
        }
        private NewRequiredComponentsWithID _NewComponentsWithID;


        private void UpdateComponentsWithID()
        {
            _RetreatButton          = NewComponentsWithID.GetRegisteredComponent<Button>(_RetreatButtonComponentID);
            _ConfirmButton          = NewComponentsWithID.GetRegisteredComponent<Button>(_ConfirmButtonComponentID);
        }

        /// <summary>
        /// Keeps the two buttons mutually exclusive: true shows only confirm, false shows only
        /// retreat.
        /// </summary>
        protected void SetConfirmButtonVisible(bool confirmButtonVisible)
        {
            _RetreatButton.gameObject.SetActive(!confirmButtonVisible);
            _ConfirmButton.gameObject.SetActive( confirmButtonVisible);
        }

        #region unity3d functions

        protected void Awake()
        {
            UpdateComponentsWithID();

            _RetreatButton.onClick.AddListener(OnRetreatButtonClicked);
            _ConfirmButton.onClick.AddListener(OnConfirmButtonClicked);

            SetConfirmButtonVisible(false);
        }

        #endregion

        #region events

        private void OnRetreatButtonClicked()
        {
            SetConfirmButtonVisible(true);
            // Invoke finds the method by its string name, so renaming RevertToDefaultButtonState
            // or LoadMilitaryBase means changing these strings too.
            Invoke("RevertToDefaultButtonState", _ConfirmButtonDurationSeconds);
        }

        private void OnConfirmButtonClicked()
        {
            // Both buttons are locked so a second confirm press cannot fire; CancelInvoke with no
            // arguments cancels every pending Invoke on this component, including the scheduled
            // revert.
            _RetreatButton.interactable = false;
            _ConfirmButton.interactable = false;
            CancelInvoke();

            GameplayEventLogger.Get().SendMissionAbandoned();

            // In defense evaluation the mission is left after a delay through LoadMilitaryBase;
            // otherwise the objective manager is told the mission ended with false.
            if (MultiplayerCombatSceneController.IsDefenseEvaluation())
            {
                Invoke("LoadMilitaryBase", _EvaluationOnlyLoadMilitaryBaseDelay);
            }
            else
            {
                ObjectiveManager.Get().MissionEnded(false);
            }
        }

        #endregion

        #region implementation
        private void LoadMilitaryBase()
        {
            MissionController.Get().LeaveMission();
        }

        private void RevertToDefaultButtonState()
        {
            SetConfirmButtonVisible(false);
        }

        #endregion
    }
}
