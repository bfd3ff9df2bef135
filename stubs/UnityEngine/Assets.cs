// Stand-in for Unity's asset loading (AssetBundle, WWW, Resources, TextAsset, JsonUtility): bundles are JSON files here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset(byte[] data)
        {
            this.data = data;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Only .json, .txt and .bytes files are looked for, and the result is always a TextAsset,
        /// so a T that TextAsset cannot be cast to gets null here; Unity's Resources.Load loads
        /// assets of any type.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            foreach (string extension in new[] { ".json", ".txt", ".bytes" })
            {
                string file = Path.Combine(Host.AssetsPath, "Resources", path + extension);
                if (File.Exists(file))
                {
                    return new TextAsset(File.ReadAllBytes(file)) as T;
                }
            }
            return null;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Only public fields and properties are filled here, so private [SerializeField] fields
        /// that Unity's JsonUtility would read keep their defaults; enums are also accepted by
        /// name.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Converters = { new JsonStringEnumConverter() }
        };

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, Options);
        }
    }

    public class AssetBundleManifest : Object
    {
        internal readonly Dictionary<string, string[]> bundles = new Dictionary<string, string[]>();

        public string[] GetAllAssetBundles()
        {
            return new List<string>(bundles.Keys).ToArray();
        }

        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> all = new List<string>();
            Collect(assetBundleName, all);
            return all.ToArray();
        }

        private void Collect(string bundle, List<string> all)
        {
            string[] direct;
            if (bundles.TryGetValue(bundle, out direct))
            {
                foreach (string dependency in direct)
                {
                    if (!all.Contains(dependency))
                    {
                        all.Add(dependency);
                        Collect(dependency, all);
                    }
                }
            }
        }
    }

    // A bundle file is a JSON object whose keys are its asset names; GameObject assets are templates.
    public class AssetBundle : Object
    {
        private readonly JsonElement assets;
        private readonly Dictionary<string, Object> loadedAssets = new Dictionary<string, Object>();

        private AssetBundle(JsonElement assets)
        {
            this.assets = assets;
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                return new AssetBundle(JsonDocument.Parse(binary).RootElement.Clone());
            }
            catch (Exception)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
                return null;
            }
        }

        public string[] GetAllAssetNames()
        {
            List<string> names = new List<string>();
            foreach (JsonProperty asset in assets.EnumerateObject())
            {
                names.Add(asset.Name);
            }
            return names.ToArray();
        }

        public Object LoadAsset(string name)
        {
            Object asset;
            if (!loadedAssets.TryGetValue(name, out asset))
            {
                foreach (JsonProperty property in assets.EnumerateObject())
                {
                    if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        asset = Build(property.Name, property.Value);
                        loadedAssets[name] = asset;
                    }
                }
            }
            return asset;
        }

        public Object[] LoadAllAssets()
        {
            List<Object> all = new List<Object>();
            foreach (string name in GetAllAssetNames())
            {
                all.Add(LoadAsset(name));
            }
            return all.ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loadedAssets.Values)
                {
                    Host.DestroyNow(asset);
                }
            }
            destroyed = true;
        }

        private static Object Build(string name, JsonElement json)
        {
            if (name == "AssetBundleManifest")
            {
                AssetBundleManifest manifest = new AssetBundleManifest { name = name };
                foreach (JsonProperty bundle in json.EnumerateObject())
                {
                    manifest.bundles[bundle.Name] = JsonSerializer.Deserialize<string[]>(bundle.Value.GetRawText());
                }
                return manifest;
            }
            List<KeyValuePair<Component, JsonElement>> fields = new List<KeyValuePair<Component, JsonElement>>();
            Host.buildingTemplate = true;
            GameObject root;
            try
            {
                root = BuildObject(json, fields);
            }
            finally
            {
                Host.buildingTemplate = false;
            }
            foreach (KeyValuePair<Component, JsonElement> pair in fields)
            {
                foreach (JsonProperty member in pair.Value.EnumerateObject())
                {
                    if (member.Name != "type")
                    {
                        SetMember(pair.Key, member.Name, member.Value, root);
                    }
                }
            }
            return root;
        }

        private static GameObject BuildObject(JsonElement json, List<KeyValuePair<Component, JsonElement>> fields)
        {
            JsonElement value;
            // Every object built from a bundle gets a RectTransform here, including ones that
            // would have a plain Transform in a real Unity prefab.
            GameObject go = new GameObject(json.TryGetProperty("name", out value) ? value.GetString() : "GameObject", typeof(RectTransform));
            if (json.TryGetProperty("active", out value))
            {
                go.SetActive(value.GetBoolean());
            }
            if (json.TryGetProperty("components", out value))
            {
                foreach (JsonElement component in value.EnumerateArray())
                {
                    Type type = FindType(component.GetProperty("type").GetString());
                    Component existing = go.GetComponent(type);
                    bool listed = fields.Exists(pair => pair.Key == existing);
                    fields.Add(new KeyValuePair<Component, JsonElement>(existing != null && !listed ? existing : go.AddComponent(type), component));
                }
            }
            if (json.TryGetProperty("children", out value))
            {
                foreach (JsonElement child in value.EnumerateArray())
                {
                    Transform transform = BuildObject(child, fields).transform;
                    transform.parentTransform = go.transform;
                    go.transform.children.Add(transform);
                }
            }
            return go;
        }

        private static Type FindType(string fullName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(fullName);
                if (type != null)
                {
                    return type;
                }
            }
            throw new InvalidOperationException("Unknown component type in bundle: " + fullName);
        }

        private static void SetMember(object target, string name, JsonElement json, GameObject root)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                FieldInfo field = t.GetField(name, flags);
                if (field != null)
                {
                    field.SetValue(target, Convert(json, field.FieldType, root));
                    return;
                }
                PropertyInfo property = t.GetProperty(name, flags);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(target, Convert(json, property.PropertyType, root));
                    return;
                }
            }
            throw new InvalidOperationException("Unknown member " + name + " on " + target.GetType().FullName);
        }

        private static object Convert(JsonElement json, Type type, GameObject root)
        {
            if (json.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Transform found = json.GetString() == string.Empty ? root.transform : root.transform.Find(json.GetString());
                return found == null ? null : type == typeof(GameObject) ? (object)found.gameObject : found.GetComponent(type);
            }
            if (type.IsEnum)
            {
                return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt32());
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement item in json.EnumerateArray())
                {
                    list.Add(Convert(item, element, root));
                }
                if (!type.IsArray)
                {
                    return list;
                }
                Array array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (json.ValueKind == JsonValueKind.Object)
            {
                object instance = Host.NewInstance(type);
                foreach (JsonProperty member in json.EnumerateObject())
                {
                    SetMember(instance, member.Name, member.Value, root);
                }
                return instance;
            }
            return JsonSerializer.Deserialize(json.GetRawText(), type);
        }
    }

    public class WWW : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly int createdFrame;
        private readonly Task<byte[]> download;
        private byte[] data;
        private string failure;
        private AssetBundle bundle;

        public WWW(string url)
        {
            createdFrame = Time.frameCount;
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                download = Task.Run(() => Get(url));
                return;
            }
            string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            if (File.Exists(path))
            {
                data = File.ReadAllBytes(path);
            }
            else
            {
                failure = "Couldn't open file " + path;
            }
        }

        public bool isDone
        {
            get { return download == null ? Time.frameCount > createdFrame : download.IsCompleted; }
        }

        public string error
        {
            get
            {
                Finish();
                return failure;
            }
        }

        public byte[] bytes
        {
            get
            {
                Finish();
                return data;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && bytes != null)
                {
                    bundle = AssetBundle.LoadFromMemory(bytes);
                }
                return bundle;
            }
        }

        public void Dispose()
        {
            data = null;
        }

        private void Finish()
        {
            if (download != null && download.IsCompleted && data == null && failure == null)
            {
                if (download.IsFaulted)
                {
                    failure = download.Exception.GetBaseException().Message;
                }
                else
                {
                    data = download.Result;
                }
            }
        }

        private byte[] Get(string address)
        {
            HttpResponseMessage response = Client.GetAsync(address).Result;
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
            }
            return response.Content.ReadAsByteArrayAsync().Result;
        }
    }
}
