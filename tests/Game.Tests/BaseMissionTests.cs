using System;
using System.Collections.Generic;
using System.Linq;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.BaseScreenTests;

namespace Game.Tests
{
    public class BaseMissionTests : EngineTest
    {
        // Children ("name:Type") as a prefab or scene holds them.
        static void Parts(GameObject go, params string[] children)
        {
            foreach (string child in children)
            {
                string[] parts = child.Split(':');
                Type type = Type.GetType("UnityEngine.UI." + parts[1] + ", UnityEngine") ?? Type.GetType("UnityEngine." + parts[1] + ", UnityEngine") ?? typeof(UIRoot).Assembly.GetTypes().First(t => t.Name == parts[1]);
                Child(go, parts[0], new[] { typeof(RectTransform), type }.Distinct().ToArray());
            }
        }

        static readonly string[] MissionGuiParts = { "mission_name_label:Text", "animator:Animator" };

        // The HQ's screen on the base UI: a paged map holding one mission set with an indicator per mission (the second recommended
        // for commander level 5), the message box and the mission controller; the base's buttons and then the screen open.
        static BuildingScreenHeadquarters Headquarters(out List<MissionConfiguration> missions)
        {
            missions = new List<MissionConfiguration>();
            foreach (string id in new[] { "m1", "m2" })
            {
                var mission = new MissionConfiguration();
                Set(mission, "_MissionID", id);
                Set(mission, "_SceneName", id + "_scene");
                Set(mission, "_MissionName", new LocalisedString("SOLDIER_STATUS_ELITE"));
                missions.Add(mission);
            }
            Set(missions[1], "_RecommendedPlayerLevel", 5);
            var set = new MissionConfigurationSet { _MissionSetID = "act1", _MissionConfigurationList = missions };
            DataTests.Boot(0, 0, DataTests.Handler<MissionDatabaseHandler>(d => d._MissionSets = new List<MissionConfigurationSet> { set }));
            Create<MissionController>();
            var root = BaseUi();
            UpgradeUi(root);
            Screen<FadeScreen>(root);
            Screen<MessageBoxScreen>(root, "confirm_button:Button", "cancel_button:Button", "message_text:Text", "message_icon_image:Image");
            var buttons = Screen<MilitaryBaseActionButtonsScreen>(root);
            var screen = Screen<BuildingScreenHeadquarters>(root, "building_info_button:Button", "close_screen_button:Button", "building_level_label:Text", "building_image_gui:BuildingImageGui",
                "building_level_up_button:Button", "start_mission_button:Button", "start_mission_button_label:Text", "current_map_name_label:Text");
            Parts(screen.gameObject, MissionGuiParts);
            var map = Child(screen.gameObject, "map", typeof(RectTransform));
            var content = Child(map, "content", typeof(RectTransform));
            Set(map.AddComponent<PagingScrollRect>(), "_Content", content.GetComponent<RectTransform>());
            var setUi = Child(content, "act1", typeof(RectTransform));
            var setReference = new MissionSetReference { MissionSet = set };
            foreach (MissionConfiguration mission in missions)
            {
                var indicatorRoot = Child(setUi, mission.MissionID, typeof(RectTransform));
                var indicator = Child(indicatorRoot, "indicator", typeof(RectTransform));
                Parts(indicator, MissionGuiParts.Concat(new[] { "map_image:Image", "info_indicator:RectTransform", "mission_select_button:PressureButton" }).ToArray());
                indicator.AddComponent<BuildingScreenHeadquartersMissionIndicator>();
                indicatorRoot.AddComponent<BuildingScreenHeadquartersMissionIndicatorRoot>().MissionData = mission;
            }
            Set(setUi.AddComponent<BuildingScreenHeadquartersMissionSet>(), "_MissionSetReference", setReference);
            root.SetActive(true);
            EngineLoop.RunFrames(2);
            buttons.OpenScreen();
            EngineLoop.RunFrames(30);
            screen.OpenScreen();
            EngineLoop.RunFrames(30);
            return screen;
        }

        // A37: the HQ's map selects the first mission not yet won; a tap on another mission's indicator selects that one,
        // and the start button starts the selected mission's scene.
        [Fact]
        public void HeadquartersSelectsAndStartsMission()
        {
            var screen = Headquarters(out List<MissionConfiguration> missions);
            Assert.Same(missions[0], screen.CurrentlySelectedMissionIndicator.GetCurrentMissionData());
            Assert.Equal(Localisation.Get().GetString("SOLDIER_STATUS_ELITE"), Find(screen.gameObject, "mission_name_label").GetComponent<Text>().text);
            Assert.Equal(Localisation.Get().GetString("HQ_START_MISSION_UNLOCKED"), Find(screen.gameObject, "start_mission_button_label").GetComponent<Text>().text);

            Find(screen.gameObject, "map/content/act1/m1/indicator/mission_select_button").GetComponent<PressureButton>().onClick.Invoke();
            Find(screen.gameObject, "start_mission_button").GetComponent<Button>().onClick.Invoke();

            Assert.Same(missions[0], MissionController.Get().CurrentMissionData);
            Assert.Equal("m1", GameData.Get().MissionDatabaseHandler.LastPlayedMissionID);
        }

        // D35: starting a mission recommended for a higher commander level warns first; it starts only once the player confirms.
        [Fact]
        public void UnderLevelMissionStartsOnlyAfterWarning()
        {
            var screen = Headquarters(out List<MissionConfiguration> missions);
            Find(screen.gameObject, "map/content/act1/m2/indicator/mission_select_button").GetComponent<PressureButton>().onClick.Invoke();
            Assert.Same(missions[1], screen.CurrentlySelectedMissionIndicator.GetCurrentMissionData());

            Find(screen.gameObject, "start_mission_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(30);
            Assert.Null(MissionController.Get().CurrentMissionData);
            Assert.Equal(Localisation.Get().GetString("LOW_RECOMMENDED_LEVEL_CONFIRMATION"), Find(screen.transform.parent.gameObject, "MessageBoxScreen/message_text").GetComponent<Text>().text);

            Find(screen.transform.parent.gameObject, "MessageBoxScreen/confirm_button").GetComponent<Button>().onClick.Invoke();
            Assert.Same(missions[1], MissionController.Get().CurrentMissionData);
        }
    }
}
