using System;
using System.Linq;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.BaseScreenTests;

namespace Game.Tests
{
    public class BaseScreenPanelTests : EngineTest
    {
        // A prefab as the project holds it: out of the scene, with the named children ("name:Type") and components.
        static GameObject Prefab(string[] children, params Type[] components)
        {
            GameObject go = EmplacementTests.Prefab(components[0].Name);
            foreach (string child in children)
            {
                string[] parts = child.Split(':');
                Child(go, parts[0], parts.Length > 1 ? new[] { Type.GetType("UnityEngine.UI." + parts[1] + ", UnityEngine") ?? Type.GetType("UnityEngine." + parts[1] + ", UnityEngine") } : new Type[0]);
            }
            foreach (Type component in components) go.AddComponent(component);
            return go;
        }

        static readonly string[] Graphics = { "unlocked_graphic", "current_graphic", "locked_graphic" };

        // D37, A4: the base's tech tree button opens the tree: a row per commander level with its hard currency reward and
        // the buildings it unlocks; the commander's level shows as current, the next as locked.
        [Fact]
        public void TechTreeButtonOpensTreeOfCommanderLevels()
        {
            var workshop = ScriptableObject.CreateInstance<WorkshopBuildingDataHandler>();
            workshop._BuildingLevelData.Add(new WorkshopBuildingDataHandler.BuildingLevelData { _RequiredCommanderLevel = 2 });
            UnbuiltVault(0, workshop);
            var player = GameData.Get().PlayerDataHandler;
            for (int level = 1; level <= 3; level++) player._LevelData.Add(new PlayerDataHandler.LevelData { _LevelUpReward = new PlayerDataHandler.LevelUpReward { _HardCurrency = level == 2 ? 5 : 0 } });
            Set(player, "_Level", 2);
            var root = BaseUi();
            var buttons = Screen<MilitaryBaseActionButtonsScreen>(root, "open_tech_tree_screen_button:Button");
            buttons.gameObject.AddComponent<OpenTechTreeScreenButton>();
            var tree = Screen<TechTreeScreen>(root, "manager:RectTransform");
            Child(Find(tree.gameObject, "manager").gameObject, "level_indicator_parent", typeof(RectTransform));
            Child(Find(tree.gameObject, "manager").gameObject, "indicators_scroll_rect", typeof(RectTransform), typeof(ScrollRect));
            var manager = Find(tree.gameObject, "manager").gameObject.AddComponent<TechTreeIndicatorManager>();
            Set(tree, "_TechTreeIndicatorManager", manager);
            Set(manager, "_LevelIndicatorPrefab", Prefab(Graphics.Concat(new[] { "level_label:Text", "items_parent:RectTransform" }).ToArray(), typeof(TechTreeLevelIndicator)).GetComponent<TechTreeLevelIndicator>());
            Set(manager, "_HardCurrencyItemPrefab", Prefab(Graphics.Concat(new[] { "description_text:Text" }).ToArray(), typeof(TechTreeHardCurrencyItem)).GetComponent<TechTreeHardCurrencyItem>());
            Set(manager, "_BuildingItemPrefab", Prefab(Graphics.Concat(new[] { "description_text:Text" }).ToArray(), typeof(TechTreeBuildingItem)).GetComponent<TechTreeBuildingItem>());
            root.SetActive(true);
            EngineLoop.RunFrames(2);
            buttons.OpenScreen();
            EngineLoop.RunFrames(30);

            Find(buttons.gameObject, "open_tech_tree_screen_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(30);

            Transform rows = Find(tree.gameObject, "manager/level_indicator_parent");
            Assert.True(tree.IsOpenedOrOpening);
            Assert.Equal(3, rows.childCount);
            Transform second = rows.GetChild(1);
            Assert.Equal("2", second.Find("level_label").GetComponent<Text>().text);
            string[] items = second.Find("items_parent").GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
            Assert.Equal(new[] { "5", workshop.BuildingName }, items);
            Assert.True(second.Find("current_graphic").gameObject.activeSelf);
            Assert.True(rows.GetChild(2).Find("locked_graphic").gameObject.activeSelf);
            Assert.False(rows.GetChild(2).Find("current_graphic").gameObject.activeSelf);
        }
    }
}
