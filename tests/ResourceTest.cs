/*
 * Boots the app through Launch.Run on copies of the streaming assets and checks the resource
 * module. The first run copies each bundle and ResourceInfo.csv into persistent storage. Later
 * runs copy only rows whose md5 changed under the version rules, and a local HTTP server can
 * supply newer files. Loads share loaders, wait for dependencies and unload idle loaders. Edit,
 * Rewritten and Serve provide the file edits, the change detection by write time and the server
 * these cases need.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using GarmeVio.Core;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ResourceTest
    {
        /// <summary>
        /// Both storage roots keep bundles under this subfolder, and Serve strips it from request
        /// paths.
        /// </summary>
        private const string Dir = "Bundles/Windows";

        [Fact]
        public void FirstRunCopiesEveryStreamBundleAndItsResourceInfo()
        {
            World.Reset();
            Launch.Run();
            string stream = Path.Combine(Application.streamingAssetsPath, Dir);
            string local = Path.Combine(Application.persistentDataPath, Dir);
            string info = File.ReadAllText(Path.Combine(stream, "ResourceInfo.csv"));
            Assert.Equal(info, File.ReadAllText(Path.Combine(local, "ResourceInfo.csv")));
            // Each row after the first two lines names one bundle in its first column, and that
            // bundle must be copied byte for byte.
            foreach (string row in info.Split('\n').Skip(2).Where(r => r.Trim() != ""))
            {
                string name = row.Split(',')[0];
                Assert.Equal(File.ReadAllBytes(Path.Combine(stream, name)), File.ReadAllBytes(Path.Combine(local, name)));
            }
            Assert.Contains(UI(1), ResourceModule.Manifest.GetAllAssetBundles());
        }

        [Fact]
        public void LaterRunsCopyOnlyRowsChangedUnderANewerVersionOrAChangedFirstMd5()
        {
            World.Reset();
            string persistent = Host.PersistentPath;
            Launch.Run(persistent);
            // Booting again on an untouched copy writes nothing.
            Assert.Empty(Rewritten(persistent, null));
            // With the persistent version set to 0.9 and UI(2)'s md5 changed, the boot rewrites
            // ResourceInfo.csv and recopies only UI(2).
            Assert.Equal(new[] { "ResourceInfo.csv", UI(2) }, Rewritten(persistent, "0.9", UI(2)));
            // Under one version, the first row's md5, the manifest's, tells whether any changed.
            Assert.Equal(new[] { "ResourceInfo.csv", "Windows", UI(3) }, Rewritten(persistent, null, "Windows", UI(3)));
            // With the persistent version at 9.0, a changed md5 on UI(1) leads to no copy at all.
            Assert.Empty(Rewritten(persistent, "9.0", UI(1)));

            // The persistent manifest is gone: the boot still ends, and no bundle is known.
            File.Delete(Path.Combine(persistent, Dir, "Windows"));
            World.Reset();
            Launch.Run(persistent);
            Assert.Null(App.Instance.Get<IResourceModule>().Load("UI/UI2Window.prefab", null));
        }

        [Fact]
        public void ServerBringsDownOnlyTheBundlesChangedInItsNewerResourceInfo()
        {
            World.Reset();
            string assets = Launch.Assets();
            string dir = Path.Combine(assets, "StreamingAssets", Dir);
            // The served ResourceInfo has version 2.0 and new md5s for the manifest and UI(4), so
            // only those rows differ from the local copy.
            string info = Edit(File.ReadAllText(Path.Combine(dir, "ResourceInfo.csv")), "2.0", "Windows", UI(4));
            JsonNode manifest = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "Windows")));
            // The served manifest also lists a bundle the streaming copy never had, so the final
            // check shows the served manifest is the one in use.
            manifest["AssetBundleManifest"]["ui/served.prefab.bytes"] = new JsonArray();
            Dictionary<string, string> files = new Dictionary<string, string>
            {
                { "ResourceInfo.csv", info },
                { "Windows", manifest.ToJsonString() },
                { UI(4), "served" }
            };
            using (HttpListener server = Serve(files))
            {
                string config = Path.Combine(assets, "Resources", "AppConfig.json");
                JsonNode appConfig = JsonNode.Parse(File.ReadAllText(config));
                appConfig["resourceType"] = "Server";
                // Rewriting AppConfig.json before the run switches the resource type to Server,
                // pointed at the listener's address.
                appConfig["serverUrl"] = server.Prefixes.First();
                File.WriteAllText(config, appConfig.ToJsonString());
                Launch.Run(null, assets);
            }
            foreach (KeyValuePair<string, string> file in files)
            {
                Assert.Equal(file.Value, File.ReadAllText(Path.Combine(Application.persistentDataPath, Dir, file.Key)));
            }
            Assert.Contains("ui/served.prefab.bytes", ResourceModule.Manifest.GetAllAssetBundles());
        }

        [Fact]
        public void LoadGivesABundleAssetErrsOnAnUnknownNameAndUnloadsIdleLoaders()
        {
            World.Boot();
            ResourceModule res = (ResourceModule)App.Instance.Get<IResourceModule>();
            BundleRequest request = null;
            Assert.NotNull(res.Load("UI/UI2Window.prefab", r => request = r));
            Assert.True(Host.RunUntil(() => request != null));
            // The 60 idle frames let the request settle on a single WWWLoader before its asset is
            // taken.
            Host.RunUntil(() => false, 60);
            Assert.IsType<WWWLoader>(res.AllLoader.Values.Single());
            UnityEngine.Object asset = null;
            request.LoadAsset(l => asset = l.Asset);
            Assert.Equal("UI2Window", asset.name);
            // The loader is still held 25 frames after the asset is taken and is unloaded within
            // 10 more.
            Host.RunUntil(() => false, 25);
            Assert.Single(res.AllLoader);
            Assert.True(Host.RunUntil(() => res.AllLoader.Count == 0, 10));

            Assert.Null(res.Load("ui/nope", r => request = null));
            // An unknown name makes Load return null and log the name with .bytes appended.
            Assert.Contains("Error: Not Find Assetbundle:ui/nope.bytes", World.Logs);
        }

        [Fact]
        public void LoadUtageAssetLoadsDependenciesFirstAndSharesLoadersOfOneUrl()
        {
            World.Reset();
            string assets = Launch.Assets();
            string utage = Path.Combine(assets, "StreamingAssets", "Utage", "Windows");
            // The manifest makes both story and extra depend on chara, and each bundle file is a
            // JSON map from asset name to the object it yields.
            File.WriteAllText(Path.Combine(utage, "Windows"), "{\"AssetBundleManifest\": {\"story\": [\"chara\"], \"extra\": [\"chara\"], \"chara\": []}}");
            File.WriteAllText(Path.Combine(utage, "story"), "{\"Story\": {\"name\": \"Story\"}}");
            File.WriteAllText(Path.Combine(utage, "chara"), "{\"Chara\": {\"name\": \"Chara\"}}");
            File.WriteAllText(Path.Combine(utage, "extra"), "{\"Extra\": {\"name\": \"Extra\"}}");
            Launch.Run(null, assets);
            ResourceModule res = (ResourceModule)App.Instance.Get<IResourceModule>();
            string root = ResourceModule.GetDynamicStrageRoot();
            List<UtageBundleRequest> done = new List<UtageBundleRequest>();
            App.Instance.StartCoroutine(res.LoadUtageAsset(root + "/story", done.Add, Debug.LogError));
            App.Instance.StartCoroutine(res.LoadUtageAsset(root + "/story", done.Add, Debug.LogError));
            // Loaders are keyed by URL plus RequestOption.Stream; the chara key is built with
            // FilePathUtil.Format to match the key its dependency loader is stored under.
            ILoader story = res.AllLoader[root + "/story" + RequestOption.Stream];
            ILoader chara = res.AllLoader[FilePathUtil.Format(root + "/chara") + RequestOption.Stream];
            // Both story loads retain the one shared story loader, so its RetainCount is 2.
            Assert.Equal(2, story.RetainCount);
            Assert.True(Host.RunUntil(() => chara.IsDone));
            // chara finishes while story is still loading, so a dependency completes before its
            // dependent.
            Assert.False(story.IsDone);
            Assert.True(Host.RunUntil(() => done.Count == 2));
            UnityEngine.Object asset = null;
            done[0].LoadAsset(l => asset = l.Asset);
            Assert.Equal("Story", asset.name);
            // Once both story requests are done, chara's retain count is back to 0.
            Assert.Equal(0, chara.RetainCount);

            // Finished loaders met again: the same bundles, and another bundle sharing the done dependency.
            foreach (string name in new[] { "story", "chara", "extra" })
            {
                App.Instance.StartCoroutine(res.LoadUtageAsset(root + "/" + name, done.Add, Debug.LogError));
            }
            // All three new loads complete even though their loaders, or chara as extra's
            // dependency, had already finished.
            Assert.True(Host.RunUntil(() => done.Count == 5));
            done[4].LoadAsset(l => asset = l.Asset);
            Assert.Equal("Extra", asset.name);
        }

        private static string UI(int i)
        {
            return "ui/ui" + i + "window.prefab.bytes";
        }

        // Sets a ResourceInfo's version (unless null) and gives the named rows another md5.
        private static string Edit(string info, string version, params string[] changed)
        {
            string[] lines = info.Split('\n');
            // A null version keeps the first line. Each changed row then has its second column,
            // the md5, replaced by 0; for example "name,abc,12" becomes "name,0,12".
            lines[0] = version ?? lines[0];
            return string.Join("\n", lines.Select(l => changed.Contains(l.Split(',')[0]) ? l.Replace(l.Split(',')[1], "0") : l));
        }

        // Edits the persistent ResourceInfo, boots again on it and tells which bundle files were written.
        private static List<string> Rewritten(string persistent, string version, params string[] changed)
        {
            string dir = Path.Combine(persistent, Dir);
            string info = Path.Combine(dir, "ResourceInfo.csv");
            File.WriteAllText(info, Edit(File.ReadAllText(info), version, changed));
            // Every file is stamped with one fixed past time, so any file the boot writes
            // afterwards has a later write time and is picked out below; relative paths are sorted
            // ordinally so they compare as one list.
            DateTime old = new DateTime(2000, 1, 1);
            foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
            {
                File.SetLastWriteTimeUtc(file, old);
            }
            World.Reset();
            Launch.Run(persistent);
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => File.GetLastWriteTimeUtc(f) > old)
                .Select(f => Path.GetRelativePath(dir, f)).OrderBy(f => f, StringComparer.Ordinal).ToList();
        }

        // Serves the files under Bundles/Windows on a free port of 127.0.0.1; any other is not found.
        private static HttpListener Serve(Dictionary<string, string> files)
        {
            // Binding to port 0 lets the system pick a free port, which is read and then released
            // for the HttpListener to take.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            // The loop ends when the server is closed.
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context = await server.GetContextAsync();
                    string body;
                    // The path is cut after "/Bundles/Windows/", which is 17 characters since Dir
                    // has 15, so "/Bundles/Windows/ui/x" looks up "ui/x".
                    if (files.TryGetValue(context.Request.Url.AbsolutePath.Substring(Dir.Length + 2), out body))
                    {
                        context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
            });
            return server;
        }
    }
}
