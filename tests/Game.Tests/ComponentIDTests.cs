/*
 * Checks that a RectTransformOverlapIndicator on a root finds the children its ids name through
 * the NewRequiredComponentsWithID registry, and after one frame flags only the side its content
 * overflows. Rect and BuildOverlapHierarchy build the named hierarchy. The second test captures
 * error logs to check that a missing id is reported while the found ones keep working.
 */
using System.Collections.Generic;
using Our;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ComponentIDTests : EngineTest
    {
        static RectTransform Rect(string name, Transform parent, Vector2 size, Vector2 position)
        {
            var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            // Passing false keeps the new object's local values, so the size and position set next
            // are relative to the parent.
            rect.SetParent(parent, false);
            rect.sizeDelta = size;
            rect.anchoredPosition = position;
            return rect;
        }

        // Builds the overlap indicator's hierarchy: the ids its [RequiredComponentID] fields name are child objects.
        static Dictionary<string, GameObject> BuildOverlapHierarchy(Transform root, params string[] indicatorIDs)
        {
            var parent = Rect("overlap_indicator_parent", root, new Vector2(100, 100), Vector2.zero);
            // With default centered anchors and pivot, the content's horizontal half-width is 75
            // around x 40. Its right edge is 115, past the parent's 50, and its left edge is -35,
            // inside -50. Height 50 fits within 100, so only the right side overflows.
            Rect("overlap_indicator_content", parent, new Vector2(150, 50), new Vector2(40, 0));
            var indicators = new Dictionary<string, GameObject>();
            foreach (string id in indicatorIDs)
            {
                indicators[id] = new GameObject(id);
                // Indicators are siblings of the parent under root, not children of the parent.
                indicators[id].transform.SetParent(root, false);
            }
            return indicators;
        }

        // The registry finds each component its owner's fields name among the children,
        // and the owner works with them: only the side the content sticks out of is flagged.
        [Fact]
        public void RegistryFindsComponentsByIdInChildren()
        {
            var root = new GameObject("overlap", typeof(RectTransform));
            var indicators = BuildOverlapHierarchy(root.transform, "left_overlap_indicator", "right_overlap_indicator", "bottom_overlap_indicator", "top_overlap_indicator");
            root.AddComponent<RectTransformOverlapIndicator>();
            // One frame lets the component's start-up and first update run before the checks.
            EngineLoop.RunFrames(1);

            Assert.True(indicators["right_overlap_indicator"].activeSelf);
            Assert.False(indicators["left_overlap_indicator"].activeSelf);
            Assert.False(indicators["bottom_overlap_indicator"].activeSelf);
            Assert.False(indicators["top_overlap_indicator"].activeSelf);
            // After that frame the registry is on root and resolves the content by its id string.
            var registry = root.GetComponent<NewRequiredComponentsWithID>();
            Assert.Equal("overlap_indicator_content", registry.GetRegisteredComponent<RectTransform>("overlap_indicator_content").name);
        }

        // A required id with nothing under the owner is reported by name; the ids that were found still work.
        [Fact]
        public void RegistryReportsMissingRequiredComponent()
        {
            var errors = new List<string>();
            Application.LogCallback onLog = (message, stack, type) => { if (type == LogType.Error) errors.Add(message); };
            Application.logMessageReceived += onLog;
            try
            {
                var root = new GameObject("overlap", typeof(RectTransform));
                // No top indicator is built, so an error naming the id and its field is expected.
                var indicators = BuildOverlapHierarchy(root.transform, "left_overlap_indicator", "right_overlap_indicator", "bottom_overlap_indicator");
                root.AddComponent<RectTransformOverlapIndicator>();
                EngineLoop.RunFrames(1);

                Assert.Contains(errors, e => e.Contains("top_overlap_indicator") && e.Contains("_TopOverlapIndicatorComponentID"));
                Assert.True(indicators["right_overlap_indicator"].activeSelf);
            }
            finally
            {
                // Unsubscribing in finally stops this handler collecting errors after the test,
                // even when an assert throws.
                Application.logMessageReceived -= onLog;
            }
        }
    }
}
