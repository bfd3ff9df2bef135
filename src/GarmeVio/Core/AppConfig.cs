/*
 * Holds the startup settings read from the AppConfig text asset in Resources by Unity's
 * JsonUtility, which fills the public fields by name; fields absent from the JSON keep their
 * defaults.
 */
using System;
using UnityEngine;

namespace GarmeVio.Core
{
    /// <summary>
    /// 应用配置，读取自Resources/AppConfig
    /// </summary>
    [Serializable]
    public class AppConfig
    {
        public enum ResourceType
        {
            Local,
            Server
        }

        public string[] availableProcedures;
        public string entranceProcedure;
        public ResourceType resourceType;
        public string serverUrl;

        public static AppConfig Load()
        {
            return JsonUtility.FromJson<AppConfig>(Resources.Load<TextAsset>("AppConfig").text);
        }
    }
}
