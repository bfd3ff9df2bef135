/*
 * Builds a test harness around a static host. Reset clears the host, points it at the Assets
 * folder beside the test sources, captures Unity log messages, and registers factories for the
 * "Start" and "Tanling" scenes. Boot resets and runs the launcher, after which Procedure reads the
 * procedure state machine's current state. Open requests a UI window by type name and steps the
 * host until the callback delivers it.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using GarmeVio.Core;
using UnityEngine;
using UnityEngine.UI;
using Utage;
using Xunit;

// The stand-in world is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // A fresh stand-in world holding the two scenes the start gives, and the game booted in it.
    public static class World
    {
        public static List<string> Logs = new List<string>();
        public static GameMain Main;

        public static void Reset()
        {
            Host.Reset();
            // SourceFile gets this file's compile-time path through CallerFilePath, so Assets
            // resolves from the source tree and not from the working directory.
            Host.AssetsPath = Path.Combine(Path.GetDirectoryName(SourceFile()), "..", "Assets");
            Logs = new List<string>();
            // The handler reads the static field on each message, so entries go into the list made
            // by the latest Reset.
            Application.logMessageReceived += (condition, stackTrace, type) => Logs.Add(type + ": " + condition);
            Host.Scenes["Start"] = () =>
            {
                // Main is assigned only when the Start scene factory runs.
                Main = new GameObject("GameMain").AddComponent<GameMain>();
                Main.slider = new GameObject("Slider").AddComponent<Slider>();
                Main.progress = new GameObject("Progress").AddComponent<Text>();
            };
            Host.Scenes["Tanling"] = () =>
            {
                GameObject engine = new GameObject("AdvEngine");
                engine.AddComponent<AdvEngine>();
                AdvEngineStarter starter = engine.AddComponent<AdvEngineStarter>();
                starter.Strage = AdvEngineStarter.StrageType.StreamingAssets;
                starter.RootResourceDir = "Utage";
            };
        }

        private static string SourceFile([CallerFilePath] string path = "")
        {
            return path;
        }

        public static IProcedure Procedure
        {
            get
            {
                // Gives null instead of throwing when no App exists or no procedure state machine
                // is found.
                IFsm<IProcedure> fsm = App.Instance == null ? null : App.Instance.Get<IFsmModule>().GetFsm<IProcedure>();
                return fsm == null ? null : fsm.CurrentState;
            }
        }

        // Boots from scene "Start" until the procedures reach ProcedureUtageStart.
        public static App Boot()
        {
            Reset();
            Launch.Run();
            return App.Instance;
        }

        // The UI module the game binds.
        public static UIModule UI
        {
            // The cast throws if the bound IUIModule is not a UIModule.
            get { return (UIModule)App.Instance.Get<IUIModule>(); }
        }

        public static T Open<T>(string param = null) where T : UIWindowBase
        {
            UIWindowBase window = null;
            UI.OpenUIAsync(typeof(T).Name, param, ui => window = ui);
            // If the window never arrives, the test fails with every captured log line as its
            // message.
            Assert.True(Host.RunUntil(() => window != null), string.Join("\n", Logs));
            Host.Frame();
            return (T)window;
        }
    }
}
