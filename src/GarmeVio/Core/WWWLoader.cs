/*
 * Downloads one URL with Unity's WWW and hands out the first asset of the AssetBundle inside it.
 * It also keeps a reference count so the loader can be shared. Init stores the URL and the
 * callbacks. Load then runs LoadAsync as a coroutine on App.Instance, and LoadAsync fires the
 * error or the complete callback once the request is done. LoadAsset reads the bundle from the
 * stored WWW, so before Load has run the asset stays null. Unload frees the bundle and the WWW,
 * after which Bytes gives null.
 */
using System.Collections;
using UnityEngine;

namespace GarmeVio.Core
{
    /// <summary>
    /// 通过WWW下载文件（路径、file://或http），取出其中AssetBundle的资源
    /// </summary>
    public class WWWLoader : ILoader
    {
        public event LoadCompleteCallback<ILoader> completeCallback;
        public event LoadErrorCallback errorCallback;
        public event LoadAssetCompleteCallback assetCompleteCallback;

        private string url;
        private WWW www;
        private AssetBundle assetBundle;
        private UnityEngine.Object asset;
        private bool isDone;
        // The creator holds the first reference.
        private int retainCount = 1;
        private float createdTime;

        public bool IsDone
        {
            get { return isDone; }
        }

        public UnityEngine.Object Asset
        {
            get { return asset; }
        }

        public byte[] Bytes
        {
            get { return www == null ? null : www.bytes; }
        }

        public int RetainCount
        {
            get { return retainCount; }
        }

        public float CreatedTime
        {
            get { return createdTime; }
            set { createdTime = value; }
        }

        public void Init(string url, LoadCompleteCallback<ILoader> complete, LoadErrorCallback error)
        {
            this.url = url;
            completeCallback += complete;
            errorCallback += error;
        }

        public void Load()
        {
            App.Instance.StartCoroutine(LoadAsync());
        }

        public void LoadAsset(LoadAssetCompleteCallback callback)
        {
            // Only the first call that finds a WWW reads the bundle; later calls reuse the cached
            // asset. If there is no bundle or it is empty, asset stays null and both callbacks
            // still fire.
            if (asset == null && www != null)
            {
                assetBundle = www.assetBundle;
                if (assetBundle != null)
                {
                    UnityEngine.Object[] assets = assetBundle.LoadAllAssets();
                    if (assets != null && assets.Length > 0)
                    {
                        asset = assets[0];
                    }
                }
            }
            if (assetCompleteCallback != null)
            {
                assetCompleteCallback(this);
            }
            if (callback != null)
            {
                callback(this);
            }
        }

        public void Retain()
        {
            retainCount++;
            createdTime = 0f;
        }

        public void Release()
        {
            // The count stops at 0, so extra Release calls never make it negative. Release only
            // counts down and never unloads anything by itself.
            if (retainCount > 0)
            {
                retainCount--;
            }
        }

        public void Unload()
        {
            if (assetBundle != null)
            {
                // Loaded assets stay usable; only the bundle is dropped.
                assetBundle.Unload(false);
                assetBundle = null;
            }
            if (www != null)
            {
                www.Dispose();
                www = null;
            }
        }

        private IEnumerator LoadAsync()
        {
            WWW request = new WWW(url);
            // The request is stored before the yield, so Bytes and Unload can reach it while it is
            // still downloading.
            www = request;
            yield return request;
            // isDone is set before either callback runs, so handlers see IsDone as true, for
            // failed requests too.
            isDone = true;
            if (!string.IsNullOrEmpty(request.error))
            {
                if (errorCallback != null)
                {
                    errorCallback(this, request.error);
                }
            }
            else if (completeCallback != null)
            {
                completeCallback(this);
            }
        }
    }
}
