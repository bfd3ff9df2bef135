// Stand-in for the Utage novel engine: plain, holding only what the game calls (utilities and extension methods).
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Utage
{
    public static class FilePathUtil
    {
        // Joins with '/', as the game's own FilePathUtil does.
        public static string Combine(params string[] paths)
        {
            return GarmeVio.Core.FilePathUtil.Combine(paths);
        }

        public static string ToStreamingAssetsPath(string path)
        {
            return Application.streamingAssetsPath + "/" + path;
        }
    }

    public enum AssetBundleTargetFlags
    {
        Windows,
        Android,
        iOS,
        MacOS,
    }

    public static class AssetBundleHelper
    {
        public static AssetBundleTargetFlags RuntimeAssetBundleTarget()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                    return AssetBundleTargetFlags.Windows;
                case RuntimePlatform.Android:
                    return AssetBundleTargetFlags.Android;
                case RuntimePlatform.IPhonePlayer:
                    return AssetBundleTargetFlags.iOS;
                default:
                    return AssetBundleTargetFlags.MacOS;
            }
        }
    }

    // The game's own GarmeVio.Core.Util is the one called.
    public static class Util
    {
    }

    public static class ColorUtil
    {
        // "#RRGGBB", "#RRGGBBAA" or a colour name.
        public static Color ParseColor(string text)
        {
            switch (text.ToLowerInvariant())
            {
                case "white": return new Color(1, 1, 1);
                case "black": return new Color(0, 0, 0);
                case "red": return new Color(1, 0, 0);
                case "green": return new Color(0, 1, 0);
                case "blue": return new Color(0, 0, 1);
                case "clear": return new Color(0, 0, 0, 0);
            }
            uint rgba;
            if (text.StartsWith("#") && (text.Length == 7 || text.Length == 9)
                && uint.TryParse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgba))
            {
                if (text.Length == 7)
                {
                    rgba = (rgba << 8) | 0xff;
                }
                return new Color((rgba >> 24) / 255f, ((rgba >> 16) & 0xff) / 255f, ((rgba >> 8) & 0xff) / 255f, (rgba & 0xff) / 255f);
            }
            Debug.LogError("Unknown color: " + text);
            return new Color(1, 1, 1);
        }
    }

    public static class ParserUtil
    {
        public static bool TryParaseEnum<T>(string text, out T value) where T : struct
        {
            return Enum.TryParse(text, out value);
        }
    }

    public static class TextParser
    {
        // The text without its <...> tags.
        public static string MakeLogText(string text)
        {
            return Regex.Replace(text, "<[^>]*>", string.Empty);
        }
    }

    public enum ErrorMsg
    {
        UnknownVersion,
    }

    public static class LanguageErrorMsg
    {
        public static string LocalizeTextFormat(ErrorMsg msg, params object[] args)
        {
            // This stub does no localizing: it gives the enum name, ": " and the arguments joined
            // with ", ", so UnknownVersion with 3 gives "UnknownVersion: 3", where Utage formats a
            // localized message.
            return msg + ": " + string.Join(", ", args);
        }
    }
}

namespace UtageExtensions
{
    public static class UtageExtensionMethods
    {
        public static T GetComponentCacheCreateIfMissing<T>(this GameObject go, ref T component) where T : Component
        {
            if (component == null)
            {
                component = go.GetComponent<T>();
            }
            if (component == null)
            {
                component = go.AddComponent<T>();
            }
            return component;
        }

        public static void AddChild(this Transform parent, GameObject child, Vector3 localPosition)
        {
            child.transform.SetParent(parent, false);
            child.transform.localPosition = localPosition;
        }
    }
}
