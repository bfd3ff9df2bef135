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
            Stream,
            Server
        }

        public string[] availableProcedures;
        public string entranceProcedure;
        public ResourceType resourceType;
        public string serverUrl;

        public static AppConfig Load()
        {
            TextAsset asset = Resources.Load<TextAsset>("AppConfig");
            if (asset == null)
            {
                Debug.LogError("Not find AppConfig!");
                return new AppConfig();
            }
            return JsonUtility.FromJson<AppConfig>(asset.text);
        }
    }
}
