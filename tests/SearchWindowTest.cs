/*
 * Opens SearchWindow from a JSON string through World.Open and checks the keyword and count
 * labels, one SearchView row per result, the row heights, the close button, and a reopen from the
 * pool with JSON that fails to parse.
 */
using EnhancedUI.EnhancedScroller;
using GarmeVio.Core;
using UnityEngine;
using UnityEngine.UI;
using Utage;
using Xunit;

namespace Tests
{
    public class SearchWindowTest
    {
        [Fact]
        public void ShowsResultsAndCloses()
        {
            World.Boot();
            SearchWindow window = World.Open<SearchWindow>(
                "{\"keywords\": \"灵符\", \"list\": [{\"title\": \"A\", \"preview\": \"a...\"}, {\"title\": \"B\", \"preview\": \"b...\"}, {\"title\": \"C\", \"preview\": \"c...\"}]}");
            Transform scroll = window.GetUIObject("ScrollView").transform;
            Assert.Equal("灵符", window.GetUIComponent<UguiNovelText>("Keyword").text);
            Assert.Equal("找到3条结果", window.GetUIComponent<UguiNovelText>("Count").text);
            SearchView[] rows = scroll.GetComponentsInChildren<SearchView>();
            Assert.Equal(3, rows.Length);
            // Rows appear in list order, so the second row shows B and its preview.
            Assert.Equal("B", rows[1].title.text);
            Assert.Equal("b...", rows[1].preview.text);
            // Each row is as high as the bundle's row template, so the rows follow one another.
            float height = ((RectTransform)window.GetUIObject("SeachItem").transform).rect.height;
            Assert.True(height > 0f);
            for (int i = 0; i < rows.Length; i++)
            {
                Assert.Equal(height, window.GetCellViewSize(scroll.GetComponent<EnhancedScroller>(), i));
            }

            window.GetUIComponent<Button>("CloseButton").onClick.Invoke();
            Host.Frame();
            // Closing through the button sets IsInputTrigCustom on the engine's UI manager and,
            // after a frame, removes the window from the module.
            Assert.True(ResourceModule.engine.UiManager.IsInputTrigCustom);
            Assert.Null(World.UI.GetUI<SearchWindow>());

            // Reopened from the pool with JSON that does not parse: the old rows are gone.
            window = World.Open<SearchWindow>("{\"keywords\": ");
            // The failed parse leaves the count label showing zero results and the keyword empty.
            Assert.Equal("找到0条结果", window.GetUIComponent<UguiNovelText>("Count").text);
            Assert.Equal("", window.GetUIComponent<UguiNovelText>("Keyword").text);
            Assert.Empty(scroll.GetComponentsInChildren<SearchView>());
        }
    }
}
