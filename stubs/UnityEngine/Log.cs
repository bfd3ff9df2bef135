// Stand-in for Unity's Debug, Application, Time and PlayerPrefs: headless, logging to the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// This enum has no Assert member, so Warning, Log and Exception each sit one lower than in
    /// Unity, where Assert is 1.
    /// </summary>
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        IPhonePlayer,
        Android
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Application.Write(message, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Application.Write(message, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Application.Write(message, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Application.Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string streamingAssetsPath
        {
            get { return Host.AssetsPath + "/StreamingAssets"; }
        }

        public static string persistentDataPath
        {
            get { return Host.PersistentPath; }
        }

        public static RuntimePlatform platform
        {
            // Always WindowsPlayer in this stub, whatever machine runs it.
            get { return RuntimePlatform.WindowsPlayer; }
        }

        public static bool isEditor
        {
            // Always false here, unlike Unity, which returns true when running in the Editor.
            get { return false; }
        }

        internal static void Write(object message, LogType type, string stackTrace = "")
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
            if (logMessageReceived != null)
            {
                logMessageReceived(text, stackTrace ?? string.Empty, type);
            }
        }

        internal static void ClearLogListeners()
        {
            logMessageReceived = null;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class PlayerPrefs
    {
        // Each value is kept with a type letter ("i", "f" or "s") so a file read back keeps Unity's typed lookups.
        internal static Dictionary<string, string> values;

        private static string FilePath
        {
            get { return Path.Combine(Host.PersistentPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        private static string Get(string key, string type)
        {
            string value;
            return Values.TryGetValue(key, out value) && value.StartsWith(type) ? value.Substring(2) : null;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture);
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture);
        }

        public static void SetString(string key, string value)
        {
            Values[key] = "s:" + value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value = Get(key, "i:");
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string value = Get(key, "f:");
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, "s:") ?? defaultValue;
        }

        public static void Save()
        {
            // Prefs reach the file only when this is called; nothing writes them at exit, as Unity
            // does when the application quits.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}
