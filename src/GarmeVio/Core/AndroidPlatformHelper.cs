/*
 * Reads files under StreamingAssets on every platform. On Android it opens the APK as a zip and
 * looks up the entry assets/<path>; elsewhere it goes to the folder on disk. Each call opens and
 * disposes the APK anew, so nothing stays open between calls.
 */
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace GarmeVio.Core
{
    /// <summary>
    /// 读取StreamingAssets下的文件：安卓上它在apk包内（jar:file://包路径!/assets），其它平台是普通目录
    /// </summary>
    public static class AndroidPlatformHelper
    {
        public static bool AssetExists(string path)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                using (ZipArchive apk = OpenApk())
                {
                    return apk.GetEntry(ApkEntryName(path)) != null;
                }
            }
            return File.Exists(FilePathUtil.Combine(Application.streamingAssetsPath, path));
        }

        public static byte[] GetAssetBytes(string path)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                using (ZipArchive apk = OpenApk())
                using (Stream stream = apk.GetEntry(ApkEntryName(path)).Open())
                using (MemoryStream memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
            return File.ReadAllBytes(FilePathUtil.Combine(Application.streamingAssetsPath, path));
        }

        private static ZipArchive OpenApk()
        {
            // "jar:file:///data/app/x.apk!/assets" -> "/data/app/x.apk"
            string apkPath = Application.streamingAssetsPath;
            apkPath = apkPath.Substring(apkPath.IndexOf("file://") + 7);
            apkPath = apkPath.Substring(0, apkPath.IndexOf('!'));
            return ZipFile.OpenRead(apkPath);
        }

        private static string ApkEntryName(string path)
        {
            // Zip entry names are '/'-separated, which matches what FilePathUtil.Combine produces.
            return FilePathUtil.Combine("assets", path);
        }
    }
}
