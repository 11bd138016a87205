/*
 * Story tutorial tied to one mission ID. It may start only if the last played mission has that ID,
 * the story has not been finished and the player's star result reaches _RequiredStarsResult. A
 * failed check deactivates the object.
 */
using UnityEngine;

namespace Our
{
    public class TutorialFlowControllerPostMissionStory : TutorialFlowController
    {
        [SerializeField, Tooltip("ID of a mission after which this story starts.")]
        protected string _MissionID;

        [Tooltip("Minimum number of stars which must be acquired from the mission to start.")]
        [SerializeField]
        protected int _RequiredStarsResult = 1;

        int _CachedNumInits = 0;

        protected override void Start()
        {
            base.Start();

            _CachedNumInits = GameSaveController.Get().GetInt(GetSaveID(), 0);
        }

        private string GetSaveID()
        {
            return "tutorial_story_" + _MissionID;
        }

        protected override void OnTutorialFinished()
        {
            // Any saved value of 1 or more blocks later starts; finishing writes 2.
            GameSaveController.Get().SetInt(GetSaveID(), 2);

            gameObject.SetActive(false);
        }

        protected override bool CheckStartCondition()
        {
            // Short-circuiting means stars are looked up only after the mission ID and save checks
            // pass. For example, with 2 required stars and 1 earned, the object is deactivated.
            if (GameData.Get().MissionDatabaseHandler.LastPlayedMissionID == _MissionID &&
                _CachedNumInits < 1 &&
                GetLastMissionStarsResult() >= _RequiredStarsResult)
            {
                return true;
            }
            else
            {
                gameObject.SetActive(false);
                return false;
            }
        }

        private int GetLastMissionStarsResult()
        {
            var lastPlayedMission = GameData.Get().MissionDatabaseHandler.FindLastPlayedMissionData();
            return lastPlayedMission.GetPlayerStarResult();
        }
    }
}
