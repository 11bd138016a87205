/*
 * Pools TimerIndicatorUI instances and attaches them to parent transforms, with at most one
 * playing indicator per parent. An indicator counts as free when its GameObject is inactive, which
 * happens once it has finished hiding or has been stopped immediately. A new instance is created
 * only when none is free, and the pool never shrinks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Our.UI
{
    /// <summary>
    /// Responsible for managing soldier timers.
    /// </summary>
    public class TimerIndicatorUIManager : MonoBehaviour
    {
        #region Constants

        private const string TAG = "TimerIndicatorUIManager: ";

        #endregion

        #region Prefabs

        [SerializeField]
        [FormerlySerializedAs("_SoldierTrainingTimerPrefab")]
        private TimerIndicatorUI _TimerIndicatorPrefab;

        #endregion

        #region Variables

        private List<TimerIndicatorUI> _TimerIndicatorPool = new List<TimerIndicatorUI>();

        #endregion

        #region Methods

        public void PlayTimer(Transform parent, IRemainingTime timer)
        {
            // If an indicator is already playing under this parent, the call does nothing and the
            // new timer is ignored. An indicator still running its finish animation is no longer
            // playing, so in that case a second indicator is taken.
            var soldierTimerIndicator = _TimerIndicatorPool.Find(t => IsPlayingFor(t, parent));

            if (soldierTimerIndicator == null)
            {
                soldierTimerIndicator = GetFreeTimerIndicatorInstance();
                soldierTimerIndicator.transform.SetParent(parent, false);
                // Reparenting with worldPositionStays set to false and filling the parent's rect
                // makes a reused instance fit its new parent.
                soldierTimerIndicator.transform.GetRectTransform().SetAnchorsToFillParent();
                soldierTimerIndicator.StartTimer(timer);
            }
        }

        public void StopTimer(Transform parent)
        {
            var soldierTimerIndicator = _TimerIndicatorPool.Find(t => IsPlayingFor(t, parent));

            if (soldierTimerIndicator != null)
            {
                soldierTimerIndicator.TimerFinished();
            }
        }

        /// <summary>
        /// Stops all timers.
        /// </summary>
        protected void OnDisable()
        {
            // Stopping each indicator immediately hides every pooled instance, so all of them are
            // free the next time the manager is enabled.
            for (var i = 0; i < _TimerIndicatorPool.Count; i++)
            {
                _TimerIndicatorPool[i].StopImmediately();
            }
        }

        #endregion

        #region Private methods

        private bool IsPlayingFor(TimerIndicatorUI timer, Transform parent)
        {
            return timer.transform.parent == parent && timer.IsPlaying == true;
        }

        private TimerIndicatorUI GetFreeTimerIndicatorInstance()
        {
            TimerIndicatorUI soldierTimerIndicator = null;

            // Find hidden soldier timer indicator.

            soldierTimerIndicator = _TimerIndicatorPool.Find(t => t.gameObject.activeSelf == false);

            // Create new soldier timer indicator.

            if (soldierTimerIndicator == null)
            {
                var soldierTimerIndicatorObject = (GameObject)Instantiate(_TimerIndicatorPrefab.gameObject);
                soldierTimerIndicator = soldierTimerIndicatorObject.GetOrAddComponent<TimerIndicatorUI>();
                _TimerIndicatorPool.Add(soldierTimerIndicator);
            }
            
            return soldierTimerIndicator;
        }

        #endregion
    }
}
