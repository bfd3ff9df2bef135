using System.Collections.Generic;

namespace GarmeVio.Core
{
    /// <summary>
    /// 资源模块接口
    /// </summary>
    public interface IResourceModule : IModule
    {
        /// <summary>
        /// Loaders shared between requests, keyed by url plus RequestOption.
        /// </summary>
        Dictionary<string, ILoader> AllLoader { get; }
        string GetResourceRootPath(RequestOption option);
        IAssetRequest<BundleRequest> Load(string assetName, LoadCompleteCallback<BundleRequest> callback);
    }
}
