/*
 * Countdown label attached under a parent transform; while its GameObject is active it redraws the
 * remaining time of an IRemainingTime every frame. StartTimer activates it and draws at once.
 * TimerFinished sets the animator's finished trigger when the component is active and enabled, and
 * otherwise hides it directly through Animator_AnimationFinished; StopImmediately hides it with no
 * animation. IsPlaying turns false as soon as finishing begins, while the object stays active
 * until it is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Our.UI
{
    /// <summary>
    /// Time indicator that is displayed above soldier within barracks item screen which is being trained.
    /// </summary>
    public class TimerIndicatorUI : PrefabRequiredComponentsWithIDSource
    {
        #region Constants

        private const string TAG = "TimerIndicatorUI: ";

        private const string _RemainingTimeLabelComponentID = "remaining_time_label";
        private const string _AnimatorComponentID = "animator";

        #endregion

        #region Components

        /// <summary>
        /// Both components are looked up by ID on every access, using the IDs registered in
        /// OnRegisterComponentsWithID.
        /// </summary>
        private Text RemainingTimeLabel { get { return _ComponentsWithID.GetRegisteredComponent<Text>(_RemainingTimeLabelComponentID); } }
        private Animator Animator { get { return _ComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID); } }

        #endregion

        #region Public fields

        public bool IsPlaying { get; private set; }

        #endregion

        #region Variables

        private IRemainingTime _Timer;

        #endregion

        [SerializeField]
        private AnimatorConfig _AnimatorConfig = new AnimatorConfig();

        #region Methods

        public void StartTimer(IRemainingTime timer)
        {
            this.gameObject.SetActive(true);

            _Timer = timer;

            IsPlaying = true;

            // Drawing at once fills the label before the next frame.
            Update();
        }

        public void TimerFinished()
        {
            IsPlaying = false;

            // The trigger is set only when the component can animate; an inactive or disabled
            // indicator goes straight to the hidden state.
            if (this.isActiveAndEnabled == true)
            {
                Animator.SetTrigger(_AnimatorConfig._FinishedTriggerNameHash);
            }
            else
            {
                Animator_AnimationFinished();
            }
        }

        public void StopImmediately()
        {
            IsPlaying = false;

            _Timer = null;

            this.gameObject.SetActive(false);
        }

        protected override void OnRegisterComponentsWithID()
        {
            _ComponentsWithID.RegisterComponent<Text>(_RemainingTimeLabelComponentID);
            _ComponentsWithID.RegisterComponent<Animator>(_AnimatorComponentID);
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Clears the timer and deactivates the object, which makes the indicator a free instance
        /// again for TimerIndicatorUIManager.
        /// </summary>
        public void Animator_AnimationFinished()
        {
            _Timer = null;

            this.gameObject.SetActive(false);
        }

        #endregion

        [Serializable]
        private class AnimatorConfig
        {
            // Animator.

            [SerializeField]
            [Tooltip("Triggered when time is finished.")]
            public string _FinishedTriggerName = "finished";
            [NonSerialized]
            public int _FinishedTriggerNameHash;
        }

        #region MonoBehaviour

        protected void Awake()
        {
            base.Awake();
            // Hashes the trigger name once so TimerFinished can set the trigger by integer ID;
            // changing the name later at runtime has no effect.
            _AnimatorConfig._FinishedTriggerNameHash = Animator.StringToHash(_AnimatorConfig._FinishedTriggerName);
        }

        protected void Update()
        {
            RemainingTimeLabel.text = TimeUtils.FormatDynamicTime(_Timer.GetRemainingTimeSecons());
        }

        #endregion
    }
}
