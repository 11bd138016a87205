using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.BaseScreenTests;

namespace Game.Tests
{
    public class BuildingScreenTests : EngineTest
    {
        // B3: the building shows its level's visual and the "affordable" badge; building it shows the upgrading visual, and when the timer ends the next level's.
        [Fact]
        public void BuildingVisualFollowsItsUpgrade()
        {
            var vaultData = UnbuiltVault(150);
            vaultData._BuildingLevelData[0]._BuildTime = 0;
            Create<MilitaryBaseController>();
            Create<PlayerDataController>();
            var root = UiRoot();
            UpgradeUi(root);
            Screen<FadeScreen>(root);
            var vault = Building<MilitaryBaseBuildingVault>();
            root.SetActive(true);
            vault.gameObject.SetActive(true);
            EngineLoop.RunFrames(2);
            Assert.True(vault.UpgradeLevels[0].Visual.activeSelf);
            Assert.True(Find(vault.gameObject, "BuildingNotifyComponent").gameObject.activeSelf);

            vaultData.UpgradeBuilingLevel();
            Assert.True(vault.UpgradeLevels[0].UpgradeVisual.activeSelf);
            Assert.False(vault.UpgradeLevels[0].Visual.activeSelf);

            EngineLoop.RunFrames(3);
            Assert.Equal(1, vaultData.BuildingLevel);
            Assert.True(vault.UpgradeLevels[1].Visual.activeSelf);
            Assert.False(Find(vault.gameObject, "BuildingNotifyComponent").gameObject.activeSelf);
        }
    }
}
