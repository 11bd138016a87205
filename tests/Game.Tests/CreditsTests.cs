using System.Collections;
using System.Linq;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CreditsTests : EngineTest
    {
        // The credits page as the settings prefab holds it: an inactive page with the sections parent and visibility rect,
        // and the "header" and "member" styles of the shipped credits XML, each a section prefab with its named texts.
        private static SettingsScreenPageCredits CreateCreditsPage()
        {
            var pageObject = new GameObject("credits_page", typeof(RectTransform));
            // Built inactive, as the prefab holds it, so the page does not start until it is
            // opened and the styles added below are in place.
            pageObject.SetActive(false);
            new GameObject("sections_parent", typeof(RectTransform)).transform.SetParent(pageObject.transform, false);
            var visibility = new GameObject("visibility_rect", typeof(RectTransform));
            visibility.transform.SetParent(pageObject.transform, false);
            ((RectTransform)visibility.transform).sizeDelta = new Vector2(400, 600);
            var page = pageObject.AddComponent<SettingsScreenPageCredits>();

            // The style list is private and its element type a non-public nested class, so both
            // are reached by reflection.
            var styles = (IList)ScreenTests.Get(page, "_CreditSectionsStyles");
            var styleType = typeof(SettingsScreenPageCredits).GetNestedType("SectionStyle", System.Reflection.BindingFlags.NonPublic);
            foreach (var (styleName, texts) in new[] { ("header", new[] { "title" }), ("member", new[] { "role", "name" }) })
            {
                var prefab = new GameObject(styleName, typeof(RectTransform));
                // Kept inactive like a prefab, since sections are built from it.
                prefab.SetActive(false);
                foreach (string textName in texts)
                {
                    var text = new GameObject(textName, typeof(Text));
                    text.transform.SetParent(prefab.transform, false);
                    PlatformTests.Set(text.AddComponent<CreditsText>(), "_Name", textName);
                }
                var style = System.Activator.CreateInstance(styleType);
                PlatformTests.Set(style, "_SectionPrefab", prefab.AddComponent<CreditsSection>());
                PlatformTests.Set(style, "_StyleName", styleName);
                styles.Add(style);
            }
            return page;
        }

        private static string[] ShownTexts(SettingsScreenPageCredits page)
        {
            // GetComponentsInChildren skips inactive objects by default, so only the texts the
            // page actually shows are listed, in hierarchy order.
            return page.GetComponentsInChildren<CreditsText>().Select(t => t.GetComponent<Text>().text).ToArray();
        }

        // B41, C57: opening the page reads the shipped credits XML and builds its first section; scrolling adds the next ones.
        [Fact]
        public void CreditsBuiltFromShippedXml()
        {
            SettingsScreenPageCredits page = CreateCreditsPage();

            page._OpenPage();
            // Opening builds only the first section, the header holding "Credits".
            Assert.Equal(new[] { "Credits" }, ShownTexts(page));

            // Later sections are added over the following frames; three frames reach both the
            // member entry and the closing text.
            EngineLoop.RunFrames(3);
            Assert.Contains("Game design", ShownTexts(page));
            Assert.Contains("Thank you for playing!", ShownTexts(page));
        }
        // B41 error path: a section whose style the page does not configure is refused with an error; the others are shown.
        [Fact]
        public void SectionOfUnknownStyleIsRefused()
        {
            SettingsScreenPageCredits page = CreateCreditsPage();
            ((IList)ScreenTests.Get(page, "_CreditSectionsStyles")).RemoveAt(1);
            var errors = new System.Collections.Generic.List<string>();
            // Error logs are collected to check the refusal message.
            Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Error) errors.Add(message); };

            page._OpenPage();
            EngineLoop.RunFrames(3);

            Assert.Contains("SettingsScreenPageCredits: Style \"member\" is not configured!", errors);
            // With member sections refused, only the two header texts remain, in order.
            Assert.Equal(new[] { "Credits", "Thank you for playing!" }, ShownTexts(page));
        }
    }
}
