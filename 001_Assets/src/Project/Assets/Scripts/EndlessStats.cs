/*
 * Holds endless-mode progress: the best stages, distance and score ever reached, plus the running
 * totals and in-progress flag of the current run. EndlessReward fills the running totals, and
 * UpdateData folds them into the bests when a run ends.
 */
using UnityEngine;

namespace Our
{
    [System.Serializable]
    public class EndlessStats
    {
        private const string TAG = "EndlessStats: ";
        
        public int _MaximumStagesCompleted;
        public int _MaximumDistanceReached;
        public int _HighScore;

        public bool _GameInProgress;

        public int _CurrentStagesCompleted;
        public int _CurrentDistanceReached;

        public int _CurrentXp;
        public int _CurrentSc;
        public int _CurrentScore;

        public EndlessStats()
        {
            Load();
        }

        private void Load()
        {
        }

        public void Save ()
        {
        }

        /// <summary>
        /// Each best value is raised only when the current run strictly beats it. Equal or lower
        /// results leave the records unchanged, and the current counters are not reset here.
        /// </summary>
        public void UpdateData()
        {
            if (_CurrentStagesCompleted > _MaximumStagesCompleted)
            {
                _MaximumStagesCompleted = _CurrentStagesCompleted;
            }

            if (_CurrentDistanceReached > _MaximumDistanceReached)
            {
                _MaximumDistanceReached = _CurrentDistanceReached;
            }

            if (_CurrentScore > _HighScore)
            {
                _HighScore = _CurrentScore;
            }
        }
        
    }
}
