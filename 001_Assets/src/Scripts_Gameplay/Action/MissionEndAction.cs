/*
 * Action carrying the end-of-mission result, always created by the combat scene controller;
 * AnimationActionController treats it as terminating.
 */
using UnityEngine;

namespace Our
{
    public class MissionEndAction : Action
    {
        public EndGameResult Result { get; protected set; }

        protected MissionEndAction(MonoBehaviour creator) : base(creator)
        {
        }

        public static MissionEndAction Create(EndGameResult result)
        {
            MissionEndAction action = new MissionEndAction(CombatSceneController.Get());
            action.Result = result;
            return action;
        }
    }
}
