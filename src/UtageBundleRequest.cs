/*
 * Loads a Utage asset bundle along with the bundles its manifest lists as dependencies. Loaders
 * are shared with other requests through the resource module's AllLoader table. When this request
 * creates the main loader, it starts that loader only after every dependency has reported
 * completion, or at once if there are no dependencies. Loader callbacks set IsDone and Error and
 * reach the caller's callbacks. Dependency loaders are released when the asset finishes loading or
 * an error occurs.
 */
using System.Collections.Generic;
using GarmeVio.Core;

public class UtageBundleRequest : IAssetRequest<UtageBundleRequest>
{
    public string AssetName
    {
        get { return assetName; }
    }

    public Dictionary<string, ILoader> Dependencies
    {
        get { return _dependencies; }
    }

    public bool IsDone
    {
        get { return isDone; }
    }

    public string Error
    {
        get { return error; }
    }


    /// <summary>
    /// Bundle path relative to the dynamic storage root, used as the manifest key.
    /// </summary>
    private string assetName;
    private ILoader loader;
    private bool isDone;
    private string error;
    /// <summary>
    /// True only when this request created the main loader and so must start it; false when an
    /// existing loader was reused and retained.
    /// </summary>
    private bool isLoad;
    /// <summary>
    /// Counts dependency completions toward dependencyNames.Length.
    /// </summary>
    private int completeNum = 0;
    private string[] dependencyNames;

    private Dictionary<string, ILoader> _dependencies = new Dictionary<string, ILoader>();

    private LoadCompleteCallback<UtageBundleRequest> completeCallback;
    private LoadAssetCompleteCallback assetCompleteCallback;
    private LoadErrorCallback errorCallback;

    public void Load(string url, RequestOption option, LoadCompleteCallback<UtageBundleRequest> callback = null,
        LoadErrorCallback errorCallback = null)
    {
        IResourceModule resModule = App.Instance.Get<IResourceModule>();
        // Strips the root plus one separator character: with root "/data" (length 5) and url
        // "/data/ui/bg" (length 11), Substring(6, 5) gives "ui/bg".
        assetName = url.Substring(ResourceModule.GetDynamicStrageRoot().Length + 1,
            url.Length - ResourceModule.GetDynamicStrageRoot().Length - 1);
        dependencyNames = ResourceModule.UtageAssetBundleManifest.GetAllDependencies(assetName);
        completeCallback = callback;
        this.errorCallback = errorCallback;
        // Keys are the URL with the option's string appended, so one URL requested with different
        // options gets separate loaders.
        if (resModule.AllLoader.ContainsKey(url + option.ToString()))
        {
            loader = resModule.AllLoader[url + option.ToString()];
            loader.completeCallback += RequestCompleteCallback;
            loader.errorCallback += ErrorCallback;
            loader.assetCompleteCallback += LoadAssetCompleteCallback;
            loader.Retain();
            isLoad = false;
        }
        else
        {
            // The new loader is registered at once so later requests with the same key reuse it.
            loader = new WWWLoader();
            loader.Init(url, RequestCompleteCallback, ErrorCallback);
            loader.assetCompleteCallback += LoadAssetCompleteCallback;
            resModule.AllLoader.Add(url + option.ToString(), loader);
            isLoad = true;
        }

        if (dependencyNames != null && dependencyNames.Length > 0)
        {
            for (var i = 0; i < dependencyNames.Length; i++)
            {
                ILoader depLoader;
                // Each dependency URL is the storage root joined with the manifest name and then
                // formatted before the table lookup.
                string dependsABUrl = ResourceModule.GetDynamicStrageRoot();
                dependsABUrl = FilePathUtil.Combine(dependsABUrl, dependencyNames[i]);
                dependsABUrl = FilePathUtil.Format(dependsABUrl);
                if (resModule.AllLoader.ContainsKey(dependsABUrl + option.ToString()))
                {
                    depLoader = resModule.AllLoader[dependsABUrl + option.ToString()];
                    depLoader.completeCallback += DependenciesCompleteCallback;
                    depLoader.errorCallback += ErrorCallback;
                    depLoader.Retain();
                    // A dependency that already finished counts as complete now.
                    if (depLoader.IsDone)
                    {
                        DependenciesCompleteCallback(depLoader);
                    }
                }
                else
                {
                    depLoader = new WWWLoader();
                    depLoader.Init(dependsABUrl, DependenciesCompleteCallback, ErrorCallback);
                    // New dependency loaders start immediately, unlike the main loader, whose
                    // start waits in DependenciesCompleteCallback.
                    depLoader.Load();
                    resModule.AllLoader.Add(dependsABUrl + option.ToString(), depLoader);
                }

                _dependencies.Add(dependencyNames[i], depLoader);
            }

            // A reused main loader that has already finished runs the asset-complete path now,
            // which releases the dependencies just retained.
            if (!isLoad && loader.IsDone)
            {
                LoadAssetCompleteCallback(loader);
            }
        }
        else
        {
            // With no dependencies to wait for, a newly created main loader starts now.
            if (isLoad)
            {
                loader.Load();
            }
        }

        // A reused main loader that already finished completes this request at once.
        if (!isLoad && loader.IsDone)
        {
            RequestCompleteCallback(loader);
        }
    }

    /// <summary>
    /// Requires Load to have run first, because it uses the loader that Load set.
    /// </summary>
    public void LoadAsset(LoadAssetCompleteCallback loadAssetCompleteCallback)
    {
        assetCompleteCallback = loadAssetCompleteCallback;
        loader.LoadAsset(assetCompleteCallback);
    }


    /// <summary>
    /// Clears completeCallback after invoking it, so the caller is notified through this path at
    /// most once.
    /// </summary>
    private void RequestCompleteCallback(ILoader loader)
    {
        isDone = true;
        this.loader.completeCallback -= RequestCompleteCallback;
        this.loader.errorCallback -= ErrorCallback;
        if (completeCallback != null)
        {
            completeCallback(this);
        }

        completeCallback = null;
    }

    /// <summary>
    /// Each loader unsubscribes on completion so it is counted once. For example, with three
    /// dependencies the main Load runs on the third call, and only if this request owns the main
    /// loader.
    /// </summary>
    private void DependenciesCompleteCallback(ILoader loader)
    {
        completeNum++;
        loader.completeCallback -= DependenciesCompleteCallback;

        if (dependencyNames != null && completeNum >= dependencyNames.Length && isLoad)
        {
            this.loader.Load();
        }
    }

    /// <summary>
    /// Leaves the request done with Error set.
    /// </summary>
    private void ErrorCallback(ILoader loader, string error)
    {
        loader.errorCallback -= ErrorCallback;
        this.error = error;
        isDone = true;
        // The asset will not load, so the retained dependencies are released now, once.
        foreach (var dependency in _dependencies)
        {
            dependency.Value.Release();
        }
        _dependencies.Clear();
        if (errorCallback != null)
        {
            errorCallback(loader, error);
        }
    }

    /// <summary>
    /// Runs when the main asset has loaded. It releases every dependency loader and removes this
    /// request's handler, and any caller callback, from the main loader.
    /// </summary>
    private void LoadAssetCompleteCallback(ILoader loader)
    {
        if (_dependencies.Count > 0)
        {
            foreach (var dependency in _dependencies)
            {
                dependency.Value.Release();
            }
        }

        this.loader.assetCompleteCallback -= LoadAssetCompleteCallback;
        if (assetCompleteCallback != null)
        {
            this.loader.assetCompleteCallback -= assetCompleteCallback;
        }
    }
}
