/*
 * Keeps the app's asset bundles current and serves loads from them. Init runs as a coroutine in
 * stages, each waiting for its downloads. First it copies bundles listed in the streamed
 * ResourceInfo.csv into persistentDataPath when that list is newer than, or differs from, the
 * saved one. Next, if the app is configured for a server, it downloads bundles that changed in the
 * server's list. Last, it loads the platform AssetBundleManifest from persistentDataPath into a
 * static field. Load checks names against that manifest. Update unloads idle loaders from
 * allLoader. Static members locate and load a separate Utage manifest and need engineStarter set
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FilePathUtil = Utage.FilePathUtil;
using UnityEngine;
using System.IO;
using UnityEngine.Windows;
using File = System.IO.File;
using Util = Utage.Util;
using Application = UnityEngine.Application;

namespace GarmeVio.Core
{
    public class ResourceModule : IResourceModule
    {


        /// <summary>
        /// Must be assigned before GetDynamicStrageRoot or LoadUtageAssetManifest runs, since both
        /// read it without a null check.
        /// </summary>
        public static Utage.AdvEngineStarter engineStarter ;
        public static Utage.AdvEngine engine ;
        /// <summary>
        /// Filled asynchronously by the success callback in LoadUtageAssetManifest; null until
        /// then, and null if the loaded asset is not an AssetBundleManifest.
        /// </summary>
        private static AssetBundleManifest utageAssetBundleManifest ;
        private WWWLoader utageWWW;

        /// <summary>
        /// Builds the bundle root from the starter's storage type. Server types join ServerUrl and
        /// the runtime bundle target name. Streaming-asset types join RootResourceDir and the
        /// target name, then map the result into the StreamingAssets path. Any other type logs an
        /// error and returns an empty string.
        /// </summary>
        public static string GetDynamicStrageRoot()
        {
            switch (engineStarter.Strage)
            {
                case Utage.AdvEngineStarter.StrageType.Server:
                case Utage.AdvEngineStarter.StrageType.ServerAndLocalScenario:
                case Utage.AdvEngineStarter.StrageType.LocalAndServerScenario:
                    return Utage.FilePathUtil.Combine(engineStarter.ServerUrl, Utage.AssetBundleHelper.RuntimeAssetBundleTarget().ToString());
                case Utage.AdvEngineStarter.StrageType.StreamingAssets:
                case Utage.AdvEngineStarter.StrageType.StreamingAssetsAndLocalScenario:
                    string dir = Utage.FilePathUtil.Combine(engineStarter.RootResourceDir, Utage.AssetBundleHelper.RuntimeAssetBundleTarget().ToString());
                    return Utage.FilePathUtil.ToStreamingAssetsPath(dir);
                default:
                    Debug.LogError("UnDefine");
                    return string.Empty;
            }
        }
        public static AssetBundleManifest UtageAssetBundleManifest
        {
            get { return utageAssetBundleManifest; }
        }   

        /// <summary>
        /// Starts the load and returns at once, with errors only logged. The manifest bundle is
        /// taken to sit under the storage root and carry the target name once more, so a root R/T
        /// gives R/T/T.
        /// </summary>
        public  void LoadUtageAssetManifest()
        {
            utageWWW = new WWWLoader();
            string assetBundlePath = Utage.FilePathUtil.Combine(GetDynamicStrageRoot(),
                Utage.AssetBundleHelper.RuntimeAssetBundleTarget().ToString());
            utageWWW.Init(assetBundlePath,loader =>
            {
                loader.LoadAsset( mLoader =>
                {
                    utageAssetBundleManifest = mLoader.Asset as AssetBundleManifest;
                });
            }, (loader, error) =>
            {
                Debug.LogError(error);
            });
            utageWWW.Load();
        }

        /// <summary>
        /// Unloads the loader made by LoadUtageAssetManifest, or does nothing if it was never
        /// called; the cached Utage manifest is not cleared.
        /// </summary>
        public void UnLoadManifestWWW()
        {
            if (utageWWW != null)
            {
                utageWWW.Unload();
            }
        }

        /// <summary>
        /// Coroutine that loads a bundle from StreamingAssets and polls each frame until done. It
        /// then calls exactly one callback: onFailed with the error text, or onComplete with the
        /// finished request.
        /// </summary>
        public  IEnumerator LoadUtageAsset(string url,Action<UtageBundleRequest> onComplete,Action<string> onFailed)
        {
            UtageBundleRequest request = new UtageBundleRequest();
            request.Load(url,RequestOption.Stream);     
            while (!request.IsDone)
            {
                yield return null;
            }
            if(request.Error != null)       
            {
                onFailed(request.Error);
            }        
            else
            {
                onComplete(request);
            }
        }

        /// <summary>
        /// Relative folder holding the bundles and ResourceInfo.csv, e.g. "Bundles/Android"; on a
        /// platform GetPlatformName does not map it is just "Bundles/".
        /// </summary>
        public static string AssetBundlePath
        {
            get { return "Bundles/" + GetPlatformName(); }
        }


        /// <summary>
        /// In the editor, reads EditorUserBuildSettings.activeBuildTarget by reflection over the
        /// loaded UnityEditor assembly, so no editor reference is needed, and caches it in
        /// targetPlatform. In a player it uses the running platform. Both map to MacOS, Windows,
        /// Android or iOS, and anything else returns an empty string.
        /// </summary>
        public static string GetPlatformName()
        {
            string targetStr = string.Empty;
            
            if (Application.isEditor)
            {
                if (string.IsNullOrEmpty(targetPlatform))
                {
                    var assemblies =  AppDomain.CurrentDomain.GetAssemblies();
                    foreach (var assembly in assemblies)
                    {
                        if (assembly.GetName().Name == "UnityEditor")
                        {
                            var type = assembly.GetType("UnityEditor.EditorUserBuildSettings");
                            var property = type.GetProperty("activeBuildTarget");
                            // Cached in a static, so a build target changed later in the same
                            // domain is not seen until that static is reset.
                            targetPlatform =  property.GetGetMethod().Invoke(null, new object[] { }).ToString();
                            break;
                        }
                    }
                }
               
                switch (targetPlatform)
                {
                    case "StandaloneOSXIntel":
                    case "StandaloneOSXIntel64":
                    case "StandaloneOSXUniversal":
                        targetStr = "MacOS";
                        break;
                    case "StandaloneWindows":
                    case "StandaloneWindows64":
                        targetStr = "Windows";
                        break;
                    case "Android":
                        targetStr = "Android";
                        break;
                    case "iPhone":
                    case "iOS":
                        targetStr = "iOS";
                        break;
                }

            }
            else
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.OSXPlayer:
                        targetStr = "MacOS";
                        break;
                    case RuntimePlatform.WindowsPlayer:
                        targetStr = "Windows";
                        break;
                    case RuntimePlatform.Android:
                        targetStr = "Android";
                        break;
                    case RuntimePlatform.IPhonePlayer:
                        targetStr = "iOS";
                        break;
                }
            }
            

            return targetStr;
        }

        /// <summary>
        /// Main bundle manifest set at the end of Init; null before that or if its load failed.
        /// </summary>
        public static AssetBundleManifest Manifest
        {
            get { return bundleManifest; }
        }


        /// <summary>
        /// Local maps to persistentDataPath, Server to the configured server URL, and Stream and
        /// any other value to streamingAssetsPath.
        /// </summary>
        public string GetResourceRootPath(RequestOption option)
        {
            switch (option)
            {
                case RequestOption.Local:
                    return Application.persistentDataPath;
                case RequestOption.Stream:
                    return Application.streamingAssetsPath;
                case RequestOption.Server:
                    return App.Instance.AppConfig.serverUrl;
                default:
                    return Application.streamingAssetsPath;
            }
        }

        private static string targetPlatform ;
        private static AssetBundleManifest bundleManifest;

        /// <summary>
        /// Load appends this and lowercases the name before the manifest lookup, so "UI/Main" is
        /// looked up as "ui/main.bytes".
        /// </summary>
        private const string AssetBundleExtensionName = ".bytes";
        private const string ResourceInfoFileName = "ResourceInfo.csv";

        /// <summary>
        /// Set only to 0 when Init starts and 1 when it ends, with no values in between.
        /// </summary>
        private float initProgress = 0f;
        private string progressDesc = string.Empty;
        /// <summary>
        /// Created in Init, so Init must run before CleanAllLoader or Update touch it.
        /// </summary>
        private Dictionary<string, ILoader> allLoader;
        /// <summary>
        /// Seconds a done, unretained loader may stay idle before Update unloads it.
        /// </summary>
        private float interval = 1f;
        /// <summary>
        /// Collects keys during Update's loop and removes them afterwards, because the dictionary
        /// cannot be changed while it is being enumerated.
        /// </summary>
        private List<string> unload = new List<string>();
        /// <summary>
        /// Set by CheckServerResourceInfo to the local list's first line, and raised to the
        /// server's version when that is newer.
        /// </summary>
        private string resourceVersion;

        public float InitProgress
        {
            get { return initProgress; }
        }

        public string ProgressDesc
        {
            get { return progressDesc; }
        }
        
        public string ModuleName
        {
            get { return "资源管理模块"; }
        }

        public Dictionary<string, ILoader> AllLoader
        {
            get { return allLoader; }
        }

        /// <summary>
        /// Stages run strictly in order. Each stage rewrites the saved ResourceInfo.csv only if all
        /// of its file requests succeeded, so a partial failure keeps the old list and the same
        /// files are retried on the next run.
        /// </summary>
        [Priority(0)]
        public IEnumerator Init()
        {
            initProgress = 0f;
            allLoader = new Dictionary<string, ILoader>();

            #region 模块初始化检测可传承资源库并加载

            // The streamed list is read through AndroidPlatformHelper at
            // Bundles/<platform>/ResourceInfo.csv. A missing file or read error is logged and
            // leaves the bytes null, which skips the copy stage.
            byte[] streamResourceInfoBytes = null;
            try
            {
                var resourceInfoName = FilePathUtil.Combine(AssetBundlePath, ResourceInfoFileName);
                if (AndroidPlatformHelper.AssetExists(resourceInfoName))
                {
                    streamResourceInfoBytes = AndroidPlatformHelper.GetAssetBytes(resourceInfoName);
                }
                else
                {
                    throw new Exception("not find ResourceInfo.txt!");
                }
                
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            StringGridRow[] resourceInfoRow = null;
            string streamResourceInfo = string.Empty;

            if (streamResourceInfoBytes == null)
            {
                Debug.LogError("Not find resource info from stream!");
            }
            else
            {
                streamResourceInfo = System.Text.Encoding.Default.GetString(streamResourceInfoBytes);
                // Gets the stream rows that need copying, or null when the saved copy is already
                // current.
                resourceInfoRow = CheckLocalResourceInfo(streamResourceInfo);
            }

            if (resourceInfoRow != null)
            {
                // index counts finished requests, failed or not, so the wait below ends even when
                // copies fail. Failure messages are joined into loadError.
                int index = 0;
                string loadError = string.Empty;
                for (int i = 0; i < resourceInfoRow.Length; i++)
                {
                    string assetName = resourceInfoRow[i].ParseCell<string>(0);
                    string outPath = FilePathUtil.Combine(Application.persistentDataPath, AssetBundlePath, assetName);

                    // Deletes the old copy first, so a failed request leaves no stale file at
                    // outPath.
                    if (File.Exists(outPath))
                    {
                        File.Delete(outPath);
                    }

                    BytesRequest request = new BytesRequest();
                    request.Load(assetName, RequestOption.Stream, bytes =>
                    {
                        FilePathUtil.SaveBytes(outPath, bytes);
                        index++;
                    }, (loader, error) =>
                    {
                        loadError += error;
                        index++;
                    });
                }

                // CheckLocalResourceInfo never returns an empty array, so this wait needs at least
                // one callback from each request issued above.
                while (index < resourceInfoRow.Length)
                {
                    yield return null;
                }

                if (string.IsNullOrEmpty(loadError))
                {
                    // Saving the streamed list marks these copies as current for the next start's
                    // comparison.
                    string resourceInfoPath = FilePathUtil.Combine(Application.persistentDataPath, AssetBundlePath, ResourceInfoFileName);
                    if (File.Exists(resourceInfoPath))
                    {
                        File.Delete(resourceInfoPath);
                    }
                    using (StreamWriter sw = File.CreateText(resourceInfoPath))
                    {
                        sw.Write(streamResourceInfo);
                        sw.Flush();
                        sw.Close();
                    }
                }
            }

            #region 清除加载器

            // Runs after the copy stage; note that its BytesRequests are not stored in allLoader
            // here.
            CleanAllLoader();

            #endregion

            #endregion
        
            #region 下载或者热更新

            if (App.Instance.AppConfig.resourceType == AppConfig.ResourceType.Server)
            {
                string serverInfo = string.Empty;
                BytesRequest serverResourceInfo = new BytesRequest();
                // Has no failure callback. If the request fails, serverInfo stays empty,
                // CheckServerResourceInfo returns null, and no downloads happen.
                serverResourceInfo.Load(ResourceInfoFileName, RequestOption.Server,
                    bytes => { serverInfo = System.Text.Encoding.Default.GetString(bytes); });

                while (!serverResourceInfo.IsDone)
                {
                    yield return null;
                }

                StringGridRow[] row = CheckServerResourceInfo(serverInfo);
                if (row != null)
                {
                    int index = 0;
                    string loadError = string.Empty;
                    long total = 0;
                    for (int i = 0; i < row.Length; i++)
                    {
                        string assetName = row[i].ParseCell<string>(0);

                        BytesRequest request = new BytesRequest();
                        // Unlike the stream stage, the existing file is not deleted before the new
                        // bytes are saved to the same path.
                        request.Load(assetName, RequestOption.Server, bytes =>
                        {
                            string outPath = FilePathUtil.Combine(Application.persistentDataPath, AssetBundlePath,
                                assetName);
                            FilePathUtil.SaveBytes(outPath, bytes);

                            index++;
                        }, (loader, error) =>
                        {
                            loadError += error;
                            index++;
                        });
                        total += row[i].ParseCell<long>(2);
                    }

                    while (index < row.Length)
                    {
                        yield return null;
                    }

                    #region 清除加载器

                    // Runs before the list is rewritten and whether or not any download failed.
                    CleanAllLoader();

                    #endregion

                    if (string.IsNullOrEmpty(loadError))
                    {
                        string resourceInfoPath = FilePathUtil.Combine(Application.persistentDataPath, AssetBundlePath,
                            ResourceInfoFileName);
                        if (File.Exists(resourceInfoPath))
                        {
                            File.Delete(resourceInfoPath);
                        }

                        // Writes the re-encoded bytes straight to the base stream, bypassing the
                        // StreamWriter's own encoding.
                        using (StreamWriter sw = File.CreateText(resourceInfoPath))
                        {
                            var bytes = System.Text.Encoding.Default.GetBytes(serverInfo);
                            sw.BaseStream.Write(bytes, 0, bytes.Length);
                            sw.Flush();
                            sw.Close();
                        }

                    }
                }
            }

            #endregion
            {

                // The manifest bundle is named after the platform folder, e.g.
                // persistentDataPath/Bundles/Windows/Windows.
                string manifestUrl = FilePathUtil.Combine(Application.persistentDataPath, AssetBundlePath, GetPlatformName());
                manifestUrl = FilePathUtil.AddFileProtocol(manifestUrl);//D:/DownCache/MacOS -> file://D:/DownCache/MacOS
                manifestUrl = FilePathUtil.Format(manifestUrl);//file://D:/DownCache/MacOS -> file:///D:/DownCache/MacOS
                WWWLoader manifestLoader = new WWWLoader();
                manifestLoader.Init(manifestUrl, loader =>
                {
                    loader.LoadAsset(mLoader =>
                    {
                        bundleManifest = mLoader.Asset as AssetBundleManifest;
                    });
                }, (loader, error) =>
                {
                    Debug.LogError(error);
                });
                manifestLoader.Load();

                // Waits until the loader reports done, then unloads it; bundleManifest is assigned
                // only inside the asset callback.
                while (!manifestLoader.IsDone)
                {
                    yield return null;
                }
                
                manifestLoader.Unload();
                manifestLoader = null;
                
            }
            // Reached even when the manifest failed to load, since that error is only logged.
            initProgress = 1f;

        }

        public void Start()
        {
        }

        public void Disable()
        {
        }


        /// <summary>
        /// Returns null and logs if the lowercased name with its extension is not in the manifest,
        /// or if the manifest never loaded. Otherwise it starts a Local BundleRequest with the
        /// callback and returns it.
        /// </summary>
        public IAssetRequest<BundleRequest> Load(string assetName, LoadCompleteCallback<BundleRequest> callback)
        {
            assetName = (assetName + AssetBundleExtensionName).ToLower();
            if (AssetBundleCheck(assetName))
            {
                BundleRequest request = new BundleRequest();
                request.Load(assetName, RequestOption.Local,callback);
                return request;
            }
            else
            {
                Debug.LogError("Not Find Assetbundle:" + assetName);
            }
            
            return null;
        }
        

        /// <summary>
        /// Unloads every tracked loader, then empties the dictionary.
        /// </summary>
        public void CleanAllLoader()
        {
            foreach (var item in allLoader)
            {
                item.Value.Unload();
            }

            allLoader.Clear();
        }
        /// <summary>
        /// Per-frame sweep. A loader that is done with RetainCount 0 adds frame time to
        /// CreatedTime, and once that reaches interval it is unloaded and its key removed after the
        /// loop. CreatedTime is not reset here, so a loader that gets retained again keeps the idle
        /// time it already has.
        /// </summary>
        public void Update()
        {

            if (allLoader.Count > 0)
            {
                foreach (var item in allLoader)
                {
                    if (item.Value.RetainCount == 0 && item.Value.IsDone)
                    {
                        // At 60 fps each frame adds about 0.0167, so an idle loader is unloaded
                        // after about 60 frames.
                        item.Value.CreatedTime += Time.deltaTime;

                        if (item.Value.CreatedTime >= interval)
                        {
                            unload.Add(item.Key);
                            item.Value.Unload();
                        }
                    }
                }

                for (int i = 0; i < unload.Count; i++)
                {
                    allLoader.Remove(unload[i]);
                }

                unload.Clear();
            }
        }



        #region 私有

        /// <summary>
        /// Linear scan of every bundle name with an exact, case-sensitive match.
        /// </summary>
        private bool AssetBundleCheck(string assetBundleName)
        {
            // Without a manifest (it failed to load in Init) no bundle is known.
            if (null == bundleManifest)
            {
                return false;
            }
            string[] names = bundleManifest.GetAllAssetBundles();
            bool find = false;
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i].Equals(assetBundleName))
                {
                    find = true;
                    break;
                }
            }

            return find;
        }

        /// <summary>
        /// Diffs the streamed list against the saved list in persistentDataPath. With no saved
        /// list, it returns every non-empty stream row. If the stream version is higher, or the
        /// versions match but column 1 of the first data rows differs, it returns stream rows whose
        /// asset is absent locally or whose column 1 differs. Otherwise, or when no row qualifies
        /// or the stream text is empty, it returns null. Example: stream 1.2 with rows a:x, b:y
        /// against local 1.1 with a:x returns only b.
        /// </summary>
        private StringGridRow[] CheckLocalResourceInfo(string streamResourceInfo)
        {
            string localResourceInfo = string.Empty;
            string localResourceInfoPath = FilePathUtil.Combine(Application.persistentDataPath, AssetBundlePath, ResourceInfoFileName);
            if (File.Exists(localResourceInfoPath))
            {
                using (StreamReader sr = File.OpenText(localResourceInfoPath))
                {
                    localResourceInfo = sr.ReadToEnd();
                    sr.Close();
                }
            }
            

            if (!string.IsNullOrEmpty(streamResourceInfo))
            {
                string[] separator = new string[] { "\r\n", "\n" };
                // The version is the raw first line, split on CRLF or LF.
                string streamResourceInfoVersion = streamResourceInfo.Split(separator, StringSplitOptions.None)[0];
                StringGrid streamStringGrid = new StringGrid("StreamResourceInfo.csv", CsvType.Csv, streamResourceInfo, 1);

                if (!string.IsNullOrEmpty(localResourceInfo))
                {
                    string localResourceInfoVersion =
                        localResourceInfo.Split(separator, StringSplitOptions.None)[0];
                    StringGrid localStringGrid = new StringGrid("ResourceInfo.csv", CsvType.Csv, localResourceInfo, 1);
                    //先验证版本是否相同，如果相同验证MD5是否相同
                    int result = Util.CompareVersion(streamResourceInfoVersion, localResourceInfoVersion);
                    // With equal versions, only column 1 of each list's first data row is compared
                    // to decide whether to diff at all.
                    if (result > 0 || (result == 0 && !streamStringGrid.Rows[streamStringGrid.DataTopRow].ParseCell<string>(1)
                                           .Equals(localStringGrid.Rows[localStringGrid.DataTopRow].ParseCell<string>(1))))
                    {
                        List<StringGridRow> list = new List<StringGridRow>();
                        for (int i = streamStringGrid.DataTopRow; i < streamStringGrid.Rows.Count; i++)
                        {
                            // Blank rows in the stream list are skipped and never copied.
                            if(streamStringGrid.Rows[i].IsEmpty)
                                continue;
                            string assetName = streamStringGrid.Rows[i].ParseCell<string>(0);
                            bool empty = true;
                            //寻找本地是否有目标
                            for (int j = localStringGrid.DataTopRow; j < localStringGrid.Rows.Count; j++)
                            {
                                if(localStringGrid.Rows[j].IsEmpty)
                                    continue;
                                string locAssetName = localStringGrid.Rows[j].ParseCell<string>(0);
                                if (locAssetName.Equals(assetName))
                                {
                                    if (!localStringGrid.Rows[j].ParseCell<string>(1)
                                            .Equals(streamStringGrid.Rows[i].ParseCell<string>(1)))
                                    {
                                        list.Add(streamStringGrid.Rows[i]);
                                    }

                                    empty = false;
                                    break;
                                }
                            }

                            // Asset not present in the saved list, so it is copied as new.
                            if (empty)
                            {
                                list.Add(streamStringGrid.Rows[i]);
                            }
                            

                        }

                        if (list.Count > 0)
                        {
                            return list.ToArray();
                        }
                        
                    }
                }
                else
                {
                    List<StringGridRow> list = new List<StringGridRow>();
                    for (int i = streamStringGrid.DataTopRow; i < streamStringGrid.Rows.Count; i++)
                    {
                        if(streamStringGrid.Rows[i].IsEmpty)
                            continue;
                        list.Add(streamStringGrid.Rows[i]);
                    }

                    if (list.Count > 0)
                    {
                        return list.ToArray();
                    }
                }
            }




            return null;
        }

        /// <summary>
        /// Reads the local list from persistentDataPath, otherwise from streamingAssetsPath with
        /// plain file IO, otherwise logs. It diffs against the server list only when the server
        /// version is strictly higher. Equal or lower versions return null even if the rows differ.
        /// It returns server rows that are new or whose column 1 differs from the local row.
        /// </summary>
        private StringGridRow[] CheckServerResourceInfo(string serverInfo)
        {
            string localResourceInfo = string.Empty;
            string localResourceInfoPath = FilePathUtil.Combine(Application.persistentDataPath, AssetBundlePath, ResourceInfoFileName);
            if (File.Exists(localResourceInfoPath))
            {
                using (StreamReader sr = File.OpenText(localResourceInfoPath))
                {
                    localResourceInfo = sr.ReadToEnd();
                    sr.Close();
                }
            }
            else if (File.Exists(FilePathUtil.Combine(Application.streamingAssetsPath, AssetBundlePath, ResourceInfoFileName)))
            {
                using (StreamReader sr = File.OpenText(FilePathUtil.Combine(Application.streamingAssetsPath, AssetBundlePath, ResourceInfoFileName)))
                {
                    localResourceInfo = sr.ReadToEnd();
                    sr.Close();
                }
            }
            else
            {
                Debug.LogError("Not find resource info from local!");
            }


            if (!string.IsNullOrEmpty(localResourceInfo))
            {
                string[] separator = new string[] { "\r\n", "\n" };
                // Assigned as soon as a local list exists, even if no download follows.
                resourceVersion = localResourceInfo.Split(separator, StringSplitOptions.None)[0];
                var localStringGrid = new StringGrid(ResourceInfoFileName, CsvType.Csv, localResourceInfo, 1);
                if (!string.IsNullOrEmpty(serverInfo))
                {
                    string serverResourceInfoVersion = serverInfo.Split(separator, StringSplitOptions.None)[0];
                    //先验证版本是否相同，如果相同验证MD5是否相同
                    int result = Util.CompareVersion(serverResourceInfoVersion, resourceVersion);
                    // Example: server 1.3 against local 1.2 gives a positive result and a diff;
                    // 1.2 against 1.2 returns null.
                    if (result > 0)
                    {
                        resourceVersion = serverResourceInfoVersion;
                        var sourceStringGrid = new StringGrid("ServerResourceInfo.csv", CsvType.Csv, serverInfo, 1);
                        List<StringGridRow> list = new List<StringGridRow>();
                        for (int i = sourceStringGrid.DataTopRow; i < sourceStringGrid.Rows.Count; i++)
                        {
                            if(sourceStringGrid.Rows[i].IsEmpty)
                                continue;
                            string assetName = sourceStringGrid.Rows[i].ParseCell<string>(0);
                            bool empty = true;
                            for (int j = localStringGrid.DataTopRow; j < localStringGrid.Rows.Count; j++)
                            {
                                if(localStringGrid.Rows[j].IsEmpty)
                                    continue;
                                string locAssetName = localStringGrid.Rows[j].ParseCell<string>(0);
                                if (locAssetName.Equals(assetName))
                                {
                                    if (!localStringGrid.Rows[j].ParseCell<string>(1)
                                            .Equals(sourceStringGrid.Rows[i].ParseCell<string>(1)))
                                    {
                                        list.Add(sourceStringGrid.Rows[i]);
                                    }

                                    empty = false;
                                    break;
                                }
                            }

                            // Asset missing from the local list, so it is downloaded as new.
                            if (empty)
                            {
                                list.Add(sourceStringGrid.Rows[i]);
                            }
                        }
                        
                        if (list.Count > 0)
                        {
                            return list.ToArray();
                        }
                    }
                }
               

                return null;
            }

            return null;
        }

        #endregion




    }
}
