/*
 * Loads one AssetBundle after all the bundles it depends on, sharing loaders with other requests
 * through the resource module's AllLoader table. Load gets or creates a loader for the bundle and
 * for each dependency, and counts the dependencies still loading in waitNum. The bundle's own
 * loader starts only when that count reaches zero. Completion and errors come back through events
 * on the shared loaders, and LoadAsset then takes the asset out and releases every loader this
 * request retained.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GarmeVio.Core
{
    /// <summary>
    /// 加载游戏自己的AssetBundle：先加载依赖，再加载本身；加载器通过AllLoader共享，键为url加选项
    /// </summary>
    public class BundleRequest : IAssetRequest<BundleRequest>
    {
        private ILoader loader;
        private List<ILoader> dependencies = new List<ILoader>();
        /// <summary>
        /// True when this request created the main loader, so it is the one to call Load on it.
        /// </summary>
        private bool isLoad;
        private bool isDone;
        /// <summary>
        /// Counts dependency loaders that weren't done when fetched; each is subscribed and
        /// decrements this once when it completes.
        /// </summary>
        private int waitNum;
        private LoadCompleteCallback<BundleRequest> completeCallback;
        private LoadErrorCallback errorCallback;

        public void Load(string name, RequestOption option, LoadCompleteCallback<BundleRequest> callback = null,
            LoadErrorCallback errorCallback = null)
        {
            IResourceModule resModule = App.Instance.Get<IResourceModule>();
            completeCallback = callback;
            this.errorCallback = errorCallback;
            loader = GetLoader(resModule, name, option, RequestCompleteCallback, out isLoad);

            string[] dependencyNames = ResourceModule.Manifest.GetAllDependencies(name);
            for (int i = 0; i < dependencyNames.Length; i++)
            {
                bool created;
                ILoader depLoader = GetLoader(resModule, dependencyNames[i], option, DependencyCompleteCallback, out created);
                dependencies.Add(depLoader);
                if (!depLoader.IsDone)
                {
                    waitNum++;
                }
                if (created)
                {
                    depLoader.Load();
                }
            }

            if (waitNum == 0)
            {
                StartLoad();
            }
        }

        public void LoadAsset(LoadAssetCompleteCallback callback)
        {
            loader.LoadAsset(l =>
            {
                // Once the asset is out, this request no longer holds its bundles; unused ones
                // are unloaded by ResourceModule.Update.
                for (int i = 0; i < dependencies.Count; i++)
                {
                    dependencies[i].Release();
                }
                loader.Release();
                if (callback != null)
                {
                    callback(l);
                }
            });
        }

        private ILoader GetLoader(IResourceModule resModule, string name, RequestOption option,
            LoadCompleteCallback<ILoader> complete, out bool created)
        {
            string url = FilePathUtil.Format(FilePathUtil.Combine(resModule.GetResourceRootPath(option),
                ResourceModule.AssetBundlePath, name));
            // The option name is appended, e.g. a url ending "/ui" with RequestOption.Local gives
            // a key ending "/uiLocal".
            string key = url + option.ToString();
            ILoader result;
            created = !resModule.AllLoader.TryGetValue(key, out result);
            if (created)
            {
                result = new WWWLoader();
                result.Init(url, complete, ErrorCallback);
                resModule.AllLoader.Add(key, result);
            }
            else
            {
                // Each request adds one reference, given back by the Release calls in LoadAsset.
                // Only a loader still loading gets this request's handlers; a finished one fires
                // no more events.
                result.Retain();
                if (!result.IsDone)
                {
                    result.completeCallback += complete;
                    result.errorCallback += ErrorCallback;
                }
            }
            return result;
        }

        private void StartLoad()
        {
            if (isLoad)
            {
                loader.Load();
            }
            else if (loader.IsDone)
            {
                // A shared bundle that is already loaded fires no event for this request, so
                // completion is reported here. A shared one still loading reports through the
                // handler added in GetLoader.
                RequestCompleteCallback(loader);
            }
        }

        private void DependencyCompleteCallback(ILoader depLoader)
        {
            // Removed so the shared loader can't reach this request again.
            depLoader.completeCallback -= DependencyCompleteCallback;
            waitNum--;
            if (waitNum == 0)
            {
                StartLoad();
            }
        }

        private void RequestCompleteCallback(ILoader mainLoader)
        {
            mainLoader.completeCallback -= RequestCompleteCallback;
            isDone = true;
            if (completeCallback != null)
            {
                completeCallback(this);
            }
        }

        private void ErrorCallback(ILoader errorLoader, string message)
        {
            errorLoader.errorCallback -= ErrorCallback;
            // All loaders of this request share this handler; only the first error is reported,
            // and none after success.
            if (isDone)
            {
                return;
            }
            isDone = true;
            if (errorCallback != null)
            {
                errorCallback(errorLoader, message);
            }
            else
            {
                Debug.LogError(message);
            }
        }
    }
}
