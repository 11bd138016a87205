/*
 * Receives animation-event calls on an animated child object and forwards each one to the
 * LevelUpRewardScreen above it.
 */
using UnityEngine;

namespace Our.UI
{
    public class LevelUpRewardScreenAnimatorProxy : MonoBehaviour
    {
        private const string TAG = "LevelUpRewardScreenAnimatorProxy: ";

        private LevelUpRewardScreen _LevelUpRewardScreen;

        protected void Awake()
        {
            // Searches this object and its ancestors once, so the forwarded calls need a
            // LevelUpRewardScreen in that hierarchy.
            _LevelUpRewardScreen = gameObject.GetComponentInParent<LevelUpRewardScreen>();
        }

        #region Animator Callbacks
        /// <summary>
        /// For Animator
        /// </summary>
        public void Animator_BeginExplodeAnimation()
        {
            _LevelUpRewardScreen.Animator_BeginExplodeAnimation();
        }

        /// <summary>
        /// For Animator
        /// </summary>
        public void Animator_OpenTechTree()
        {
            _LevelUpRewardScreen.Animator_OpenTechTree();
        }
        #endregion
    }
}
