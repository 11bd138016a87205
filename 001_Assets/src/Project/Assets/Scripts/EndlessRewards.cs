/*
 * Computes the reward for one endless-mode stage and updates the shared EndlessStats run with it.
 * A successful stage starts a run if none is in progress, then adds together several parts: a
 * per-HP-killed part, a flat stage part, and time and CP parts that are scaled down by how much of
 * their limit was used. It rounds the result and adds it to the run's running totals. A failed
 * stage ends the run and hands back the run's totals as this reward. Save is called on the stats
 * in both cases.
 */
using UnityEngine;

namespace Our
{
    public class EndlessReward : Reward
    {
        private const string TAG = "EndlessReward: ";

        /// <summary>
        /// True only when this reward carries the accumulated totals of a finished run (failure
        /// branch), not a single stage's gain.
        /// </summary>
        public bool _TotalRewards;

        public EndlessReward(bool stageSuccessful, int distanceReached, float enemyHpKilled, float timeSinceLevelLoad, int cpSpent, MissionData missionData, EndlessStats endlessStats)
        {
            if (stageSuccessful)
            {
                // The first successful stage after a failed one, or on fresh stats, zeroes the
                // running counters so the previous run's totals are not carried over.
                if (!endlessStats._GameInProgress)
                {
                    endlessStats._GameInProgress = true;
                    endlessStats._CurrentXp = 0;
                    endlessStats._CurrentSc = 0;
                    endlessStats._CurrentScore = 0;
                    endlessStats._CurrentStagesCompleted = 0;
                    endlessStats._CurrentDistanceReached = 0;
                }

                // Example: 200 HP killed with an XP coefficient of 0.5 gives 100 XP before the
                // flat stage reward is added.
                float XP = enemyHpKilled * GameData.Get().PlayerDataHandler.GetMissionRewards._EndlessXpPerHpKilledCoeficient;
                float SC = enemyHpKilled * GameData.Get().PlayerDataHandler.GetMissionRewards._EndlessScPerHpKilledCoeficient;
                float Score = enemyHpKilled * GameData.Get().PlayerDataHandler.GetMissionRewards._EndlessScorePerHpKilledCoeficient;

                Log.PrintAndLog("Successful Stage: XP = " + missionData.EndlessStageRewards._XP.ToString() +
                    "; SC = " + missionData.EndlessStageRewards._SC.ToString() + "; Score = " + missionData.EndlessStageRewards._Score.ToString(), "Rewards");

                Log.PrintAndLog("Enemy HP Killed: XP = " + XP.ToString() + 
                    "; SC = " + SC.ToString() + "; Score = " + Score.ToString(), "Rewards");

                XP    += missionData.EndlessStageRewards._XP;
                SC    += missionData.EndlessStageRewards._SC;
                Score += missionData.EndlessStageRewards._Score;

                Log.PrintAndLog("Enemy HP Killed: XP = " + XP.ToString() +
                    "; SC = " + SC.ToString() + "; Score = " + Score.ToString(), "Rewards");

                // Faster stages earn more. With 30 s taken and a 120 s limit the fraction is 1 -
                // 0.25 = 0.75, so a time reward of 40 XP adds 30. At or beyond the limit it adds
                // 0.
                float fraction = GetRewardFraction(timeSinceLevelLoad, missionData._EndlessTimeLimit);
                XP    += fraction * missionData.EndlessTimeRewards._XP;
                SC    += fraction * missionData.EndlessTimeRewards._SC;
                Score += fraction * missionData.EndlessTimeRewards._Score;

                Log.PrintAndLog("Time: XP = " + (fraction * missionData.EndlessTimeRewards._XP).ToString() +
                    "; SC = " + (fraction * missionData.EndlessTimeRewards._SC).ToString() + 
                    "; Score = " + (fraction * missionData.EndlessTimeRewards._Score).ToString(), "Rewards");

                // The same scaling applies to CP: spending less than the CP limit earns a larger
                // share, and spending the whole limit or more earns none.
                fraction  = GetRewardFraction(cpSpent, missionData._EndlessCpLimit);
                XP        += fraction * missionData.EndlessCpSpentRewards._XP;
                SC        += fraction * missionData.EndlessCpSpentRewards._SC;
                Score     += fraction * missionData.EndlessCpSpentRewards._Score;

                Log.PrintAndLog("CP Spent: XP = " + (fraction * missionData.EndlessCpSpentRewards._XP).ToString() +
                    "; SC = " + (fraction * missionData.EndlessCpSpentRewards._SC).ToString() +
                    "; Score = " + (fraction * missionData.EndlessCpSpentRewards._Score).ToString(), "Rewards");

                // Rounding happens once on the combined float sum, not per part, so small
                // fractional parts can still add up to a whole point.
                _XP      = Mathf.RoundToInt(XP);
                _SC      = Mathf.RoundToInt(SC);
                _Score   = Mathf.RoundToInt(Score);

                endlessStats._CurrentXp      += _XP;
                endlessStats._CurrentSc      += _SC;
                endlessStats._CurrentScore   += _Score;
                endlessStats._CurrentStagesCompleted++;
                endlessStats._CurrentDistanceReached += distanceReached;
               
            }
            else
            {
                // A failed stage ends the run and gives no stage reward of its own. The reward
                // reported is the whole run's accumulated XP, SC and score.
                endlessStats._GameInProgress = false;
                _TotalRewards = true;

                _XP   = endlessStats._CurrentXp;
                _SC   = endlessStats._CurrentSc;
                _Score= endlessStats._CurrentScore;

                // The best values are raised before Save so that a finished run's records are
                // included in what gets persisted.
                endlessStats.UpdateData();
            }

            endlessStats.Save();
        }

        /// <summary>
        /// The fraction is 1 - value/limit, kept within 0..1. A value of 0 gives 1, and a value at
        /// or above the limit gives 0.
        /// </summary>
        private float GetRewardFraction(float value, float limit)
        {
            return Mathf.Clamp01(1.0f - (value / limit));
        }
    }
}
