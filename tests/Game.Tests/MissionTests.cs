using Our;
using Xunit;

namespace Game.Tests
{
    public class MissionTests : EngineTest
    {
        // C42: the best-run stats of endless mode and a mission's high score only move up.
        [Fact]
        public void EndlessBestRunAndHighScoreOnlyMoveUp()
        {
            var stats = new EndlessStats
            {
                _CurrentScore = 900, _CurrentStagesCompleted = 4, _CurrentDistanceReached = 12,
                _MaximumStagesCompleted = 6, _HighScore = 500
            };
            stats.UpdateData();
            Assert.Equal((6, 12, 900), (stats._MaximumStagesCompleted, stats._MaximumDistanceReached, stats._HighScore));

            var mission = new MissionStats();
            Assert.True(mission.UpdateHighScore(300));
            Assert.False(mission.UpdateHighScore(200));
            Assert.Equal(300, mission._HighScore);
        }
    

        // C42: an endless stage pays per enemy HP killed (XP, SC and score each by its own coefficient) plus its stage and time rewards; a lost stage pays the run's total.
        [Fact]
        public void EndlessStageRewardsAddUpToTheRunTotal()
        {
            DataTests.Boot(0, 0);
            var mission = UnityEngine.ScriptableObject.CreateInstance<MissionData>();
            mission._EndlessTimeLimit = 60;
            mission._EndlessCpLimit = 10;
            mission._EndlessRewardsForCompletedStage = new MissionData.Rewards { _XP = 5, _SC = 50, _Score = 100 };
            mission._EndlessTimeRewards = new MissionData.Rewards { _XP = 10, _SC = 100, _Score = 20 };
            mission._EndlessCpSpentRewards = new MissionData.Rewards();
            var stats = new EndlessStats();

            var stage = new EndlessReward(true, 3, 10, 30, 0, mission, stats);
            Assert.Equal((30, 130, 120), (stage.XP, stage.SC, stage.Score));
            var end = new EndlessReward(false, 0, 0, 0, 0, mission, stats);
            Assert.True(end._TotalRewards);
            Assert.Equal((30, 130, 120), (end.XP, end.SC, end.Score));
            Assert.Equal((1, 3, 120), (stats._MaximumStagesCompleted, stats._MaximumDistanceReached, stats._HighScore));
        }
    }
}
