/*
 * Boots the game from its Start scene under the test host and checks the startup path. Each frame
 * a watcher records the progress label text and which framework modules report full init progress,
 * until the procedure machine reaches the Utage start procedure. Launch clears the static
 * asset-bundle manifests by reflection before loading the scene, so each boot must load them
 * itself. It can also point the boot at another persistent folder or at a writable copy of the
 * Assets folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GarmeVio.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // Boots from scene "Start" with a given persistent folder and Assets folder (World.Reset() first).
    internal static class Launch
    {
        public static void Run(string persistent = null, string assets = null, System.Action watch = null)
        {
            // A null argument keeps the host's current path, so a path set by an earlier call
            // stays in force.
            Host.PersistentPath = persistent ?? Host.PersistentPath;
            Host.AssetsPath = assets ?? Host.AssetsPath;
            // Manifests are static: a previous test's must not stand in for this boot's.
            foreach (string name in new[] { "bundleManifest", "utageAssetBundleManifest" })
            {
                typeof(ResourceModule).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            SceneManager.LoadScene("Start");
            // Frames take no real time: give downloads some.
            Assert.True(Host.RunUntil(() =>
            {
                Thread.Sleep(1);
                if (watch != null)
                {
                    watch();
                }
                return World.Procedure is ProcedureUtageStart;
            }), string.Join("\n", World.Logs));
        }

        // A copy of the shipped Assets folder that a test may change.
        public static string Assets()
        {
            // Each file keeps its path relative to Host.AssetsPath, so <assets>/a/b.txt becomes
            // <temp>/a/b.txt; folders are made first because File.Copy does not create them.
            string to = Directory.CreateTempSubdirectory("assets").FullName;
            foreach (string file in Directory.GetFiles(Host.AssetsPath, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, Path.GetRelativePath(Host.AssetsPath, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return to;
        }
    }

    public class BootTest
    {
        [Fact]
        public void BootShowsProgressInitsModulesByPriorityAndReachesTheStoryProcedure()
        {
            World.Reset();
            List<string> texts = new List<string>();
            List<string> inited = new List<string>();
            Launch.Run(watch: () =>
            {
                if (World.Main.progress)
                {
                    texts.Add(World.Main.progress.text);
                }
                App app = App.Instance;
                // App.Instance is null until the framework has started, so early frames check no
                // module.
                foreach (IModule module in app == null ? new IModule[0] : new IModule[] { app.Get<IFsmModule>(), app.Get<IProcedureModule>(), app.Get<IResourceModule>(), app.Get<IUIModule>() })
                {
                    if (module.InitProgress == 1f)
                    {
                        inited.Add(module.GetType().Name);
                    }
                }
            });
            // Distinct keeps first appearances in order, so this checks the order in which the
            // modules first reported 1f, not just which ones did.
            Assert.Equal(new[] { "ResourceModule", "FsmModule", "ProcedureModule", "UIModule" }, inited.Distinct());
            // The same holds for the label: empty first, then each quarter in turn, then the final
            // "100%" text.
            Assert.Equal(new[] { "", "0.00%", "25.00%", "50.00%", "75.00%", "100.00%", "100%" }, texts.Distinct());
            Assert.NotNull(ResourceModule.UtageAssetBundleManifest);
            Assert.True(ResourceModule.engine.IsStarted);
            // The == goes through UnityEngine.Object's operator, which treats a destroyed object
            // as null, where Assert.Null would not.
            Assert.True(World.Main.progress == null);
        }
    }
}
