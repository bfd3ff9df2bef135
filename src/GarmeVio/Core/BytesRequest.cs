/*
 * Reads one file from the bundle folder under the chosen root with its own WWWLoader, which is not
 * shared through AllLoader, and hands the bytes to the callback. On success or failure the loader
 * is unloaded and IsDone set before the callback runs, so the callback already sees IsDone true.
 */
using System;
using UnityEngine;

namespace GarmeVio.Core
{
    /// <summary>
    /// 读取资源目录下Bundles/平台/名称文件的全部字节
    /// </summary>
    public class BytesRequest
    {
        private bool isDone;

        public bool IsDone
        {
            get { return isDone; }
        }

        public void Load(string name, RequestOption option, Action<byte[]> callback, LoadErrorCallback errorCallback = null)
        {
            IResourceModule resModule = App.Instance.Get<IResourceModule>();
            string url = FilePathUtil.Format(FilePathUtil.Combine(resModule.GetResourceRootPath(option),
                ResourceModule.AssetBundlePath, name));
            WWWLoader loader = new WWWLoader();
            loader.Init(url, l =>
            {
                byte[] bytes = loader.Bytes;
                loader.Unload();
                isDone = true;
                if (callback != null)
                {
                    callback(bytes);
                }
            }, (l, error) =>
            {
                loader.Unload();
                isDone = true;
                if (errorCallback != null)
                {
                    errorCallback(l, error);
                }
                else
                {
                    // Without an error callback the failure is logged together with its url.
                    Debug.LogError(url + ": " + error);
                }
            });
            loader.Load();
        }
    }
}
