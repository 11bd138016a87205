/*
 * Checks the localisation singleton against the game's own string data: labels follow the loaded
 * language, the choice is written to PlayerPrefs, an unsupported language is refused with a logged
 * error, and missing keys fall back. The constructor loads English before every test, so each
 * starts from the same language whatever an earlier test loaded. The last test builds a cover
 * factory screen through the building-screen helpers and reads the English popup text its locked
 * slot produces.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LocalisationTests : EngineTest
    {
        public LocalisationTests()
        {
            // A known starting language, so the fallback and next-language expectations below
            // hold.
            Localisation.Get().LoadLanguage(SystemLanguage.English);
        }

        // A58 + B40: a label shows its key's text and changes when another language is loaded.
        [Fact]
        public void LocalisedTextFollowsTheLoadedLanguage()
        {
            var label = Create<LocalisedText>("label");
            var text = label.GetComponent<Text>();
            // The key is set before the first step, so the label reads it when it starts and shows
            // its English text.
            typeof(LocalisedText).GetField("_LocalisedValueKey", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(label, "YES_BUTTON");
            EngineLoop.Step();
            Assert.Equal("Yes", text.text);

            // Existing labels change at once, without a frame step, and the language's name is
            // saved under "Language".
            Localisation.Get().LoadLanguage(SystemLanguage.German);
            Assert.Equal("Ja", text.text);
            Assert.Equal("German", PlayerPrefs.GetString("Language"));

            // Cycling on from German lands back on English, and the label follows.
            Localisation.Get().LoadNextLanguage();
            Assert.Equal(SystemLanguage.English, Localisation.Get().CurrentLanguage);
            Assert.Equal("Yes", text.text);
        }

        // An unknown language is refused with an error and the current one stays.
        [Fact]
        public void UnknownLanguageKeepsTheCurrentOne()
        {
            var errors = new List<string>();
            // Only Error entries are kept; the handler is removed right after the call so later
            // logs do not reach the list.
            Application.LogCallback onLog = (message, stack, type) => { if (type == LogType.Error) errors.Add(message); };
            Application.logMessageReceived += onLog;
            Localisation.Get().LoadLanguage(SystemLanguage.Arabic);
            Application.logMessageReceived -= onLog;

            Assert.Equal(SystemLanguage.English, Localisation.Get().CurrentLanguage);
            Assert.Contains(errors, e => e.Contains("Arabic"));
        }

        // Keys missing in the language fall back to English, then to the key; Format fills the placeholders.
        [Fact]
        public void MissingKeysFallBackAndFormatFillsPlaceholders()
        {
            Localisation.Get().LoadLanguage(SystemLanguage.German);

            // This key has no German text, so the English one comes back, raw, with its {0} left
            // unfilled.
            Assert.Equal("Lose no more than {0} soldiers", new LocalisedString("3rd_star_objective").TranslatedRawString);
            // Format fills "2:00" into the German text's placeholder.
            Assert.Equal("Beende in 2:00", new LocalisedString("2nd_star_objective").Format("2:00"));
            // A key found in no language comes back unchanged as its own name.
            Assert.Equal("NOKEY", Localisation.Get().GetString("NOKEY", 1));
            Assert.True(new LocalisedString().IsEmpty);
        }

        // A slot the cover factory's next level brings tells, in English, the factory's name and the level it needs.
        [Fact]
        public void LockedSlotWarningKeepsBuildingNameAndLevel()
        {
            // Adds a level to the cover factory's data with 3 slot capacity, so its slots show a
            // promoted level-up indicator that needs that level.
            var root = BuildingScreenTests.CoverUi();
            ((IList)ScreenTests.Get(GameData.Get().CoverBuildingDataHandler, "_BuildingLevelData")).Add(new CoverInstituteBuildingDataHandler.BuildingLevelData { _CreatingCoverSlotsCapacity = 3 });
            var screen = BuildingScreenTests.CoverFactoryScreen(root);
            // The indicator prefab carries the child names the component looks up: animator, level
            // label and unlock-info button.
            ScreenTests.Set(ScreenTests.Get(screen.GetComponent<BuildingScreenCoverBuildCoversIndicatorManager>(), "_CreatedCoversPromotedSlots"), "_PromotedLevelUpSlotIndicatorPrefab",
                BuildingScreenTests.Prefab("level_slot", "animator:Animator", "level_label:Text", "unlock_info_button:Button").AddComponent<PromotedLevelUpSlotIndicator>());
            BuildingScreenTests.Open(root, screen);

            // The unlock-info button opens the message popup; one frame lets its text be filled
            // before it is read.
            root.GetComponentInChildren<PromotedLevelUpSlotIndicator>().transform.Find("unlock_info_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.Equal("This slot needs Cover Factory level 2!", root.transform.Find("SimpleMessagePopup/message_text").GetComponent<Text>().text);
        }
    }
}
