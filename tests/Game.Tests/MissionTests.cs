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
    }
}
