/*
 * Tests the battle result screen after a single-player mission and after a cloud PvP battle.
 * Results builds the UI root, the BattleTests battle scene and the services the rewards go to;
 * Build adds the result screen with the named children and animators its components look up. Each
 * test ends the mission, runs frames until the screen opens, then reads the animator parameters
 * and the player's currencies. The PvP test reuses PvpTests.Base and PvpTests.CombatScene, and
 * builds the result screen inside the registered combat scene so that it exists in the scene the
 * battle ends in.
 */
using Our;
using Our.UI;
using Quanolix.Utility;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.BattleTests;

namespace Game.Tests
{
    public class ResultScreenTests : EngineTest
    {
        // The battle's result screen as its prefab holds it, with the services the results go to.
        static ResultScreen Results(out PlayerDataHandler player)
        {
            // The root comes first because every screen added below is parented under it.
            var root = ScreenTests.BuildRoot();
            Battle();
            // The handler is read after Battle so that it is the instance the rewards are later
            // written to.
            player = GameData.Get().PlayerDataHandler;
            Create<CloudGameController>();
            Create<Cloud>();
            Create<GameController>();
            Create<RateApplicationController>();
            // The gameplay screen is added before the result screen, with no named children.
            ScreenTests.AddScreen<GameplayScreen>(root, new string[0]);
            var screen = Build(root);
            // Two frames let the new components run their start-up before a test starts the
            // mission.
            EngineLoop.RunFrames(2);
            return screen;
        }

        // The result screen as its prefab holds it.
        static ResultScreen Build(UIRoot root)
        {
            // Each entry is a child name with its component type, as ScreenTests.AddScreen splits
            // it on the colon; entries without a type get a plain RectTransform.
            var screen = ScreenTests.AddScreen<ResultScreen>(root, new[] { "restart_button:Button", "next_button:Button", "double_reward_button:Button", "fast_forward_button:Button",
                "mission_duration_label:Text", "deployed_injured_soldiers_label:Text", "soft_currency_gain_label:Text", "resources_gain_label:Text", "looted_percets_label:Text",
                "victory_points_gain_label:Text", "primary_objective_animator:Animator", "secondary_objective_animator:Animator", "first_star_animator:Animator",
                "second_star_animator:Animator", "third_star_animator:Animator", "first_objective_text:Text", "second_objective_text:Text", "animator:Animator" });
            // Nothing else links the screen's animator config to the child called animator, so the
            // private field is written here; the star_count and is_multiplayer checks read that
            // same child's Animator.
            Set(ScreenTests.Get(screen, "_AnimatorConfig"), "_Animator", screen.transform.Find("animator").GetComponent<Animator>());
            return screen;
        }

        // B25: a single player mission won within the second objective's time shows three stars and grants the mission's full reward pool.
        [Fact]
        public void WonMissionShowsStarsAndGrantsTheReward()
        {
            var screen = Results(out PlayerDataHandler player);
            var mission = new MissionConfiguration();
            // The mission ID is private and is set by reflection.
            Set(mission, "_MissionID", "m1");
            // With the reward pool set here, the win must give 500 + 400 = 900 coins and 500 + 50
            // = 550 resources; the lost test shows that 500 coins is the starting amount.
            mission.RewardPool._Coins = 400;
            mission.RewardPool._Resources = 50;
            Spawn(Team.Friendly, 0, 1);
            CombatUiTests.StartMission(mission);
            // Twenty seconds of mission time pass before the win, and the three-star result below
            // depends on that time.
            EngineLoop.Step(20f);

            ObjectiveManager.Get().MissionEnded(true);
            // The screen opens through frames after the mission ends; RunUntil gives up after 300
            // frames.
            EngineLoop.RunUntil(() => screen.IsOpenedOrOpening, 300);
            Assert.True(screen.transform.Find("third_star_animator").GetComponent<Animator>().GetBool("star_gained"));
            Assert.Equal(3, screen.transform.Find("animator").GetComponent<Animator>().GetInteger("star_count"));
            Assert.Equal((900, 550), (player.Coins, player.Resources));
            Assert.Equal(3, mission.GetPlayerStarResult());
        }

        // B25: a lost mission earns no star and grants nothing.
        [Fact]
        public void LostMissionGrantsNothing()
        {
            var screen = Results(out PlayerDataHandler player);
            var mission = new MissionConfiguration();
            mission.RewardPool._Coins = 400;
            Spawn(Team.Friendly, 0, 1);
            CombatUiTests.StartMission(mission);

            ObjectiveManager.Get().MissionEnded(false);
            EngineLoop.RunUntil(() => screen.IsOpenedOrOpening, 300);
            Assert.False(screen.transform.Find("first_star_animator").GetComponent<Animator>().GetBool("star_gained"));
            // The 400-coin pool is not granted, so the coins stay at their starting 500.
            Assert.Equal(500, player.Coins);
            Assert.Equal(0, mission.GetPlayerStarResult());
        }

        // B25: after a PvP battle won against the previewed defender, the result screen shows the server's stars and grants its loot and victory points,
        // both from the battle's report: its one lootable object destroyed and the gate half destroyed, three quarters of the defender's 300 coins, two stars.
        [Fact]
        public void PvpResultShowsAndGrantsTheServersResult()
        {
            using var server = new CloudServer.Server();
            server.Start();
            // The environment setting points the cloud client at this server; it has to be set
            // before PvpTests.Base signs in the defender and the attacker.
            System.Environment.SetEnvironmentVariable(DalviVex.QuanolixCloud.ServerSetting, server.Address);
            // Clearing the static instance by reflection keeps the multiplayer singleton from
            // being reused from an earlier test.
            typeof(CloudMultiplayer).GetField("_Instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            PvpTests.Base("TrapMine 2 1 ", 100);
            ResultScreen screen = null;
            // The builder runs only when the battle loads scene 2, so screen stays null until
            // then; the wait on the combat controller ensures it has been set before screen is
            // read.
            EngineLoop.RegisterScene(2, "combat_multiplayer", () =>
            {
                PvpTests.CombatScene();
                // The combat scene gets its own UI root, and its gameplay and result screens are
                // built under it.
                var root = new GameObject("ui_root", typeof(RectTransform)).AddComponent<UIRoot>();
                ScreenTests.AddScreen<GameplayScreen>(root, new string[0]);
                screen = Build(root);
            });
            MilitaryBaseController.Get().BaseMode = MilitaryBaseController.MilitaryBaseMode.OpponentDefensePreview;
            Assert.True(ScreenTests.Wait(() => DefenseEditorPreviewOpponentScreen.Get().IsOpenedOrOpening));
            ScreenTests.Child<Button>(DefenseEditorPreviewOpponentScreen.Get(), "StartBattleButton").onClick.Invoke();
            Assert.True(ScreenTests.Wait(() => MultiplayerCombatSceneController.Get() != null));
            EngineLoop.RunFrames(2);
            // Adding one lootable object and destroying it makes the report show one of one
            // destroyed.
            MultiplayerCombatSceneController.Get().OnLootableEmplacementObjectAdded();
            MultiplayerCombatSceneController.Get().OnLootableEmplacementObjectDestroyed();
            DestroyGateObjective.Get().GetComponent<DestructableObjective>().TakeDamage(50);

            // OnMissionEnd is non-public, so it is called by reflection with a PlayerWon result,
            // as the mission's end would.
            typeof(MultiplayerCombatSceneController).GetMethod("OnMissionEnd", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(MultiplayerCombatSceneController.Get(), new object[] { MissionEndAction.Create(new EndGameResult { EndState = EndGameResult.EndGameState.PlayerWon }) });
            Assert.True(ScreenTests.Wait(() => screen.IsOpenedOrOpening));
            Animator animator = screen.transform.Find("animator").GetComponent<Animator>();
            Assert.True(animator.GetBool("is_multiplayer"));
            // Two stars come from the server's result, not from the single-player star objectives.
            Assert.Equal(2, animator.GetInteger("star_count"));
            Assert.False(screen.transform.Find("restart_button").gameObject.activeSelf);
            PlayerDataHandler player = GameData.Get().PlayerDataHandler;
            // 325 is the 100 starting coins plus three quarters of the defender's 300, that is
            // 225; the 2 victory points also come from the server's report.
            Assert.Equal((325, 2), (player.Coins, player.VictoryPoints));
        }
    }
}
