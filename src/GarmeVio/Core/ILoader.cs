/*
 * Declares the loader contract the resource requests build on. A loader fetches one url, reports
 * through completion and error events, and hands out its asset. It is shared by reference counting
 * through Retain, Release and Unload, and RequestOption picks which root the url is built under.
 */
namespace GarmeVio.Core
{
    public delegate void LoadCompleteCallback<T>(T request);
    public delegate void LoadAssetCompleteCallback(ILoader loader);
    public delegate void LoadErrorCallback(ILoader loader, string error);

    /// <summary>
    /// 资源根目录选项：持久目录、StreamingAssets、服务器
    /// </summary>
    public enum RequestOption
    {
        Local,
        Stream,
        Server
    }

    /// <summary>
    /// 加载器：下载一个文件并从中取出资源，按引用计数共享
    /// </summary>
    public interface ILoader
    {
        event LoadCompleteCallback<ILoader> completeCallback;
        event LoadErrorCallback errorCallback;
        event LoadAssetCompleteCallback assetCompleteCallback;

        bool IsDone { get; }
        UnityEngine.Object Asset { get; }
        int RetainCount { get; }
        float CreatedTime { get; set; }

        void Init(string url, LoadCompleteCallback<ILoader> complete, LoadErrorCallback error);
        void Load();
        void LoadAsset(LoadAssetCompleteCallback callback);
        /// <summary>
        /// Each sharer pairs one Retain with one Release.
        /// </summary>
        void Retain();
        void Release();
        void Unload();
    }

    /// <summary>
    /// 资源请求
    /// </summary>
    public interface IAssetRequest<T>
    {
    }
}
