using Our;
using Our.UI;
using UnityEngine;
using Xunit;
using static Game.Tests.BattleTests;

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

        // A20, D12: a friendly soldier crossing the required finish line wins the mission: the objective's health reward goes
        // to the team, the mission ends as won, and the soldiers' animators play the win.
        [Fact]
        public void CrossingTheFinishLineWinsTheMission()
        {
            Our.Grid grid = Battle();
            var objective = new GameObject("finish line") { tag = "Objective" }.AddComponent<FinishLineObjective>();
            objective.transform.position = new Vector3(-2.5f, 0f, 0f);
            objective._ForTeam = Team.Friendly;
            objective._RequiredForMissionSuccess = true;
            objective._Reward._Health = 10f;
            Soldier soldier = Spawn(Team.Friendly, 3, 1);
            EngineLoop.RunFrames(5);
            soldier.TakeDamage(25f);
            Assert.False(objective.Completed);

            soldier.Body.Brain.Impulses.MoveTo(grid.GetCell(1, 1));
            Assert.True(EngineLoop.RunUntil(() => objective.Completed, 300));
            EngineLoop.Step();
            Assert.Equal(EndGameResult.EndGameState.PlayerWon, CombatSceneController.Get().CurrentEndGameResult.EndState);
            Assert.Equal(90f, soldier.Health.Value, 3);
            Assert.True(EngineLoop.RunUntil(() => InState(soldier, "Win"), 10));
        }

        // A19: the battle scene starts with the camera's flythrough, whose end starts the mission (no selection screen):
        // command points full, cloud-save writes paused; spent points replenish and are spent from what was replenished;
        // the last soldier lost, with none left to deploy, the mission ends as lost, and two seconds later the gameplay
        // screen gives way to the result screen.
        [Fact]
        public void MissionRunsFromFlythroughToResultScreen()
        {
            Battle();
            Set(GameSaveController.Get(), "_SaveTimer", System.Activator.CreateInstance(typeof(GameSaveController).GetNestedType("SaveTimer", System.Reflection.BindingFlags.NonPublic), new object[] { null }));
            var camera = new GameObject("combat camera", typeof(Camera));
            camera.SetActive(false);
            Set(typeof(CombatCameraController), "_Instance", camera.AddComponent<CombatCameraController>());
            Soldier soldier = Spawn(Team.Friendly, 1, 1);
            UIRoot root = ScreenTests.BuildRoot();
            var gameplay = ScreenTests.AddScreen<GameplayScreen>(root, new string[0]);
            var result = ScreenTests.AddScreen<ResultScreen>(root, ResultScreenIds());
            typeof(MissionController).GetProperty("CurrentMissionData").SetValue(MissionController.Get(), new MissionConfiguration());
            EngineLoop.RunFrames(2);
            gameplay.OpenScreen();
            CombatSceneController scene = CombatSceneController.Get();
            Assert.Equal(CombatSceneController.MissionState.Running, scene.CurrentMissionState);
            Assert.Equal(10f, scene.CurrentCommandPoints, 3);
            Assert.False((bool)typeof(GameSaveController).GetField("_WriteToCloudEnabled", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GameSaveController.Get()));

            scene.DecreaseCommandPoints(4);
            EngineLoop.RunFrames(240);
            Assert.Equal(7f, scene.CurrentCommandPoints, 1);
            scene.DecreaseCommandPoints(4);
            Assert.Equal(3f, scene.CurrentCommandPoints, 1);

            soldier.TakeDamage(500f);
            Assert.True(EngineLoop.RunUntil(() => scene.CurrentMissionState == CombatSceneController.MissionState.Finished, 600));
            Assert.Equal(EndGameResult.EndGameState.PlayerLost, scene.CurrentEndGameResult.EndState);
            EngineLoop.RunFrames(60);
            Assert.False(result.IsOpenedOrOpening);
            EngineLoop.RunFrames(90);
            Assert.True(result.IsOpenedOrOpening);
            Assert.False(gameplay.IsOpenedOrOpening);
        }

        static string[] ResultScreenIds()
        {
            var ids = new System.Collections.Generic.List<string> { "animator:Animator" };
            foreach (string id in new[] { "restart_button", "next_button", "double_reward_button", "fast_forward_button" }) ids.Add(id + ":Button");
            foreach (string id in new[] { "mission_duration_label", "deployed_injured_soldiers_label", "soft_currency_gain_label", "resources_gain_label", "looted_percets_label", "victory_points_gain_label", "first_objective_text", "second_objective_text" }) ids.Add(id + ":Text");
            foreach (string id in new[] { "primary_objective_animator", "secondary_objective_animator", "first_star_animator", "second_star_animator", "third_star_animator" }) ids.Add(id + ":Animator");
            return ids.ToArray();
        }
    }
}
