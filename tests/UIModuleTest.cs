/*
 * Tests the UI module's window life cycle. OpenUIAsync loads a window prefab from a bundle, finds
 * its class by name, places it on the layer for its uiType and passes it to a callback. Closing
 * plays the window's disable tweens and moves its GameObject to [RecycleLayer] for the next open
 * of that name. ProbeWindow, written into a bundle by the first test, records when its tweens end
 * so their timing can be counted in frames. The other tests use the game's own windows to check
 * hiding, closing others, closing all and procedure changes.
 */
using System.IO;
using System.Text.Json.Nodes;
using GarmeVio.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The window of the test's own bundle: notes when its tweens end. Outside any namespace, as the
// module finds a window class by its full name.
public class ProbeWindow : UIWindowBase
{
    /// <summary>
    /// Set by StartTweenComplete and DisableTweenComplete below; the test reads these flags to
    /// count how many frames each tween takes.
    /// </summary>
    public bool started;
    public bool disabled;

    public override void StartTweenComplete()
    {
        started = true;
    }

    public override void DisableTweenComplete()
    {
        disabled = true;
    }
}

namespace Tests
{
    public class UIModuleTest
    {
        /// <summary>
        /// Layer names in the order of the uiType values, so indexing by a window's uiType gives
        /// the layer it must sit on.
        /// </summary>
        private static readonly string[] Layers = { "[FixedLayer]", "[NormalLayer]", "[PopUpLayer]", "[TopbarLayer]" };

        [Fact]
        public void OpenLoadsTheWindowOntoItsLayerAndCloseSendsItToThePool()
        {
            World.Reset();
            string assets = Launch.Assets();
            string dir = Path.Combine(assets, "StreamingAssets", "Bundles", "Windows");
            // Start tweens end at 0.4 s and, after a 0.3 s delay, at 0.5 s; the disable one at 0.2 s.
            File.WriteAllText(Path.Combine(dir, "ui", "probewindow.prefab.bytes"), "{\"ProbeWindow\": {\"components\": [{\"type\": \"GarmeVio.Core.UIWindowComponent\", \"uiType\": \"Pop\", \"uiWindowName\": \"ProbeWindow\"}], \"children\": ["
                + "{\"components\": [{\"type\": \"DG.Tweening.DOTweenAnimation\", \"id\": \"start\", \"duration\": 0.4}]}, "
                + "{\"components\": [{\"type\": \"DG.Tweening.DOTweenAnimation\", \"id\": \"start\", \"duration\": 0.2, \"delay\": 0.3}]}, "
                + "{\"components\": [{\"type\": \"DG.Tweening.DOTweenAnimation\", \"id\": \"disable\", \"duration\": 0.2}]}]}}");
            // A window whose class the game does not hold.
            File.WriteAllText(Path.Combine(dir, "ui", "ghostwindow.prefab.bytes"), "{\"GhostWindow\": {\"components\": [{\"type\": \"GarmeVio.Core.UIWindowComponent\", \"uiWindowName\": \"GhostWindow\"}]}}");
            JsonNode manifest = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "Windows")));
            manifest["AssetBundleManifest"]["ui/probewindow.prefab.bytes"] = new JsonArray();
            manifest["AssetBundleManifest"]["ui/ghostwindow.prefab.bytes"] = new JsonArray();
            File.WriteAllText(Path.Combine(dir, "Windows"), manifest.ToJsonString());
            // Both new bundles are added to the manifest and to ResourceInfo.csv, with rows in the
            // same three-column form as the others.
            File.AppendAllText(Path.Combine(dir, "ResourceInfo.csv"), "ui/probewindow.prefab.bytes,0,0\nui/ghostwindow.prefab.bytes,0,0\n");
            Launch.Run(null, assets);
            UIModule ui = World.UI;
            bool ghost = false;
            // A prefab whose window class does not exist ends the open with a null callback and a
            // logged error.
            ui.OpenUIAsync("GhostWindow", null, w => ghost = w == null);
            Assert.True(Host.RunUntil(() => ghost));
            Assert.Contains("Error: Not find UIWindow: GhostWindow", World.Logs);

            ProbeWindow window = (ProbeWindow)Open(ui, "ProbeWindow");
            Assert.Equal("[PopUpLayer]", window.transform.parent.name);
            Assert.Same(window, ui.GetUI<ProbeWindow>());
            bool repeated = false;
            ui.OpenUIAsync("ProbeWindow", null, w => repeated = w == null);
            // A repeat open of a window already shown calls back with null at once, without
            // waiting for a frame.
            Assert.True(repeated);
            Assert.Contains("Error: Repeat open:[ProbeWindow]", World.Logs);
            // An unknown name ends its open the same way and leaves the module free for the next.
            bool unknown = false;
            ui.OpenUIAsync("NoWindow", null, w => unknown = w == null);
            Assert.True(unknown);
            Assert.Contains("Error: Not Find Assetbundle:ui/nowindow.prefab.bytes", World.Logs);
            // started stays false for 13 frames because it waits for the later start tween, which
            // ends at 0.5 s, and it is set within 4 more.
            Host.RunUntil(() => false, 13);
            Assert.False(window.started);
            Assert.True(Host.RunUntil(() => window.started, 4));

            GameObject go = window.gameObject;
            window.Close();
            Host.RunUntil(() => false, 4);
            Assert.False(window.disabled);
            // The 0.2 s disable tween is not done after 4 frames. Once it ends, disabled is set
            // and the window component compares equal to null, while its GameObject remains,
            // inactive, under [RecycleLayer].
            Assert.True(Host.RunUntil(() => window == null, 4));
            Assert.True(window.disabled);
            Assert.False(go.activeSelf);
            Assert.Equal("[RecycleLayer]", go.transform.parent.name);
            Assert.Null(ui.GetUI<ProbeWindow>());

            ProbeWindow again = null;
            ui.OpenUIAsync("ProbeWindow", null, w => again = (ProbeWindow)w);
            // Reopening takes the pooled GameObject and calls back at once.
            Assert.Same(go, again.gameObject);
            Assert.True(Host.RunUntil(() => again.started, 17));

            // Opened again before its close ends: that close ends first, and the window stays open.
            again.Close();
            ProbeWindow third = null;
            ui.OpenUIAsync("ProbeWindow", null, w => third = (ProbeWindow)w);
            // Opening during the close finishes that close first, so disabled is already true, and
            // then the window opens again on the same GameObject, now active.
            Assert.True(again.disabled);
            Assert.True(Host.RunUntil(() => third.started, 17));
            Assert.True(go.activeSelf);
            Assert.Same(third, ui.GetUI<ProbeWindow>());
        }

        [Fact]
        public void HideOtherHidesTheShownWindowsUntilItCloses()
        {
            World.Boot();
            UI1Window normal = World.Open<UI1Window>();
            // A path the prefab does not hold is logged.
            Assert.Null(normal.GetComponentFromPath(typeof(Image), "Nope", normal.transform));
            Assert.Contains("Error: [UI1Window]GetComponet Error: Nope", World.Logs);
            UI2Window fixedOne = World.Open<UI2Window>();
            UI3Window hiding = World.Open<UI3Window>();
            // UI3Window hides both windows already shown, and UI7Window in turn hides UI3Window.
            Assert.False(normal.gameObject.activeSelf || fixedOne.gameObject.activeSelf);
            UI7Window hidingToo = World.Open<UI7Window>();
            Assert.False(hiding.gameObject.activeSelf);
            hidingToo.Close();
            Assert.True(Host.RunUntil(() => hidingToo == null));
            // Closing UI7Window shows only UI3Window again; UI1Window stays hidden until UI3Window
            // closes as well.
            Assert.True(hiding.gameObject.activeSelf);
            Assert.False(normal.gameObject.activeSelf);
            hiding.Close();
            Assert.True(Host.RunUntil(() => hiding == null));
            Assert.True(normal.gameObject.activeSelf && fixedOne.gameObject.activeSelf);
        }

        [Fact]
        public void CloseOtherAndCloseAllUIPoolEveryWindowForTheNextOpen()
        {
            World.Boot();
            UIModule ui = World.UI;
            GameObject normal = World.Open<UI1Window>().gameObject;
            GameObject top = World.Open<UI4Window>().gameObject;
            GameObject closing = World.Open<UI5Window>().gameObject;
            // Opening the later windows closed UI1Window into the pool and hid UI4Window;
            // CloseAllUI then pools UI5Window too.
            Assert.Null(ui.GetUI<UI1Window>());
            Assert.Equal("[RecycleLayer]", normal.transform.parent.name);
            Assert.False(top.activeSelf);
            ui.CloseAllUI();
            Assert.Null(ui.GetUI<UI5Window>());
            Assert.Equal("[RecycleLayer]", closing.transform.parent.name);
            UIWindowBase again = null;
            ui.OpenUIAsync("UI4Window", null, w => again = w);
            // Opening UI4Window after CloseAllUI reuses its earlier GameObject.
            Assert.Same(top, again.gameObject);
        }

        [Fact]
        public void ProceduresChangeToEachListedOne()
        {
            World.Boot();
            IFsm<IProcedure> fsm = App.Instance.Get<IFsmModule>().GetFsm<IProcedure>();
            fsm.ChangeState(typeof(ProcedureTest));
            Assert.IsType<ProcedureTest>(fsm.CurrentState);
            fsm.ChangeState(typeof(ProcedureTest2));
            Assert.IsType<ProcedureTest2>(fsm.CurrentState);
        }

        [Fact]
        public void UI1WindowToUI7WindowEachOpenAndClose()
        {
            World.Boot();
            UIModule ui = World.UI;
            for (int i = 1; i <= 7; i++)
            {
                UIWindowBase window = Open(ui, "UI" + i + "Window");
                Assert.Equal("UI" + i + "Window", window.GetType().Name);
                // Each window sits on the layer its uiType picks from Layers, and after CloseUI it
                // is pooled, inactive, under [RecycleLayer].
                Assert.Equal(Layers[(int)window.UIAsset.uiType], window.transform.parent.name);
                GameObject go = window.gameObject;
                ui.CloseUI(window.UIName);
                Assert.True(Host.RunUntil(() => window == null));
                Assert.False(go.activeSelf);
                Assert.Equal("[RecycleLayer]", go.transform.parent.name);
            }
        }

        private static UIWindowBase Open(UIModule ui, string name)
        {
            UIWindowBase window = null;
            ui.OpenUIAsync(name, null, w => window = w);
            // If the window never arrives, the assertion fails with the logged lines as its
            // message.
            Assert.True(Host.RunUntil(() => window != null), string.Join("\n", World.Logs));
            return window;
        }
    }
}
