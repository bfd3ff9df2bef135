// Stand-in for the Unity player itself: the one host-side class (folders, scenes, frames, reset) and the world it runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool buildingTemplate;
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static string persistentPath;

        // Scene name -> what the scene holds: objects made while it runs belong to that scene.
        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static bool SupportsGyroscope;
        public static float CompassHeading;

        public static string AssetsPath;

        public static string PersistentPath
        {
            get
            {
                if (persistentPath == null)
                {
                    persistentPath = Directory.CreateTempSubdirectory("persistent").FullName.Replace('\\', '/');
                }
                return persistentPath;
            }
            set
            {
                persistentPath = value;
                PlayerPrefs.values = null;
            }
        }

        // One frame: Start of new components, Update, coroutines, LateUpdate, then pending destroys.
        public static void Frame(float deltaTime = 1f / 30f)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (!behaviour.started && behaviour.awoken && behaviour.isActiveAndEnabled && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            // Only Update and LateUpdate are sent each frame; FixedUpdate, which Unity runs on its
            // fixed timestep, is never sent by this stub.
            Broadcast("Update");
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.done || coroutine.owner == null || !coroutine.owner.gameObject.activeInHierarchy || !Run(coroutine))
                {
                    coroutine.done = true;
                    coroutines.Remove(coroutine);
                }
            }
            Broadcast("LateUpdate");
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        public static bool RunUntil(Func<bool> done, int maxFrames = 3000, float deltaTime = 1f / 30f)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                Frame(deltaTime);
            }
            return done();
        }

        // Empties the world for a new test: no objects, scenes, time, prefs or log listeners; a fresh persistent folder.
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            Scenes = new Dictionary<string, Action>();
            SceneManagement.SceneManager.Clear();
            Time.frameCount = 0;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Application.ClearLogListeners();
            PersistentPath = null;
            SupportsGyroscope = false;
            CompassHeading = 0f;
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.FindAll(go => !go.destroyed);
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in LiveObjects())
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour)
                    {
                        list.Add((MonoBehaviour)c);
                    }
                }
            }
            return list;
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled && !behaviour.destroyed)
                {
                    Send(behaviour, message);
                }
            }
        }

        private static bool Run(Coroutine coroutine)
        {
            try
            {
                return coroutine.Step();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        internal static void Walk(GameObject go, Action<GameObject> action)
        {
            action(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                Walk(child.gameObject, action);
            }
        }

        internal static bool Requires(Type type, Type needed)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (require.m_Type0 == needed)
                {
                    return true;
                }
            }
            return false;
        }

        // Turns a component on or off as its object enters or leaves the active hierarchy.
        internal static void Activate(Component c, bool active)
        {
            if (active)
            {
                if (!c.awoken)
                {
                    c.awoken = true;
                    Send(c, "Awake");
                }
                if (c is Behaviour && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy && !c.destroyed)
                {
                    Send(c, "OnEnable");
                }
            }
            else if (c.awoken && c is Behaviour && ((Behaviour)c).enabled)
            {
                Send(c, "OnDisable");
            }
        }

        internal static void Send(Component c, string message)
        {
            MethodInfo method = FindMethod(c.GetType(), message, null);
            if (method == null || method.GetParameters().Length != 0)
            {
                return;
            }
            try
            {
                object result = method.Invoke(c, null);
                if (result is IEnumerator && c is MonoBehaviour)
                {
                    ((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        // A message method by name on the type or its bases, private included; one taking the value when there is one.
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            string key = type.FullName + ":" + name + ":" + (value == null ? "" : value.GetType().FullName);
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name != name || ps.Length > 1)
                    {
                        continue;
                    }
                    if (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value))
                    {
                        found = m;
                        break;
                    }
                    if (ps.Length == 0 && found == null)
                    {
                        found = m;
                    }
                }
            }
            methods[key] = found;
            return found;
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyComponent(c);
                }
                go.destroyed = true;
                objects.Remove(go);
                if (go.transform.parentTransform != null)
                {
                    go.transform.parentTransform.children.Remove(go.transform);
                }
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                // Destroying a Transform is skipped silently and leaves it live, where Unity
                // refuses it with an error in the log.
                if (!(component is Transform))
                {
                    DestroyComponent(component);
                    component.owner.components.Remove(component);
                }
                return;
            }
            obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.awoken && !c.owner.template)
            {
                if (c.owner.activeInHierarchy)
                {
                    Activate(c, false);
                }
                Send(c, "OnDestroy");
            }
            c.destroyed = true;
        }

        // Instantiate: copies the object's tree with Unity's serialization rules, then wakes the copy.
        internal static Object Copy(Object original, Transform parent, bool worldPositionStays)
        {
            GameObject source = original as GameObject;
            if (source == null && original is Component)
            {
                source = ((Component)original).gameObject;
            }
            // An original that is neither a GameObject nor a component, such as a Material, comes
            // back as the same object here, while Unity's Instantiate returns a new copy of it.
            if (source == null)
            {
                return original;
            }
            Dictionary<object, object> map = new Dictionary<object, object>();
            bool wasBuilding = buildingTemplate;
            buildingTemplate = true;
            GameObject copy = CloneTree(source, map);
            buildingTemplate = wasBuilding;
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                }
            }
            Walk(copy, go =>
            {
                go.template = false;
                objects.Add(go);
            });
            copy.sceneName = SceneManagement.SceneManager.activeSceneName;
            if (parent != null)
            {
                copy.transform.SetParent(parent, worldPositionStays);
            }
            Walk(copy, go =>
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        Activate(c, true);
                    }
                }
            });
            object result;
            map.TryGetValue(original, out result);
            return (Object)result;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            // The copy keeps the source's name, whereas Unity adds "(Clone)" to the name of the
            // instantiated root.
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.SetActive(source.activeSelf);
            if (source.transform is RectTransform)
            {
                go.AddComponent(typeof(RectTransform));
            }
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    nc.owner = go;
                    go.components.Add(nc);
                    map[c] = nc;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                Transform copy = CloneTree(child.gameObject, map).transform;
                copy.parentTransform = go.transform;
                go.transform.children.Add(copy);
            }
            return go;
        }

        private static void CopyFields(object source, object target, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    bool engine = t.Assembly == typeof(Host).Assembly;
                    bool serialized = engine || field.IsPublic || field.IsDefined(typeof(SerializeField), true);
                    if (serialized && !field.IsDefined(typeof(NonSerializedAttribute), false) && !field.IsInitOnly && Serializable(field.FieldType))
                    {
                        field.SetValue(target, CopyValue(field.GetValue(source), map));
                    }
                }
            }
        }

        private static bool Serializable(Type type)
        {
            // Nested containers such as arrays of arrays, lists of lists or multidimensional
            // arrays count as serializable here, though Unity's serializer skips such fields.
            if (type.IsArray)
            {
                return Serializable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(type.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsGenericType)
            {
                return false;
            }
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            // A null reference to a [Serializable] class stays null in the copy, whereas Unity's
            // serializer fills such a field with a fresh instance.
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object)
            {
                object mapped;
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            Type type = value.GetType();
            if (type.IsArray)
            {
                Array array = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList)
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map));
                }
                return list;
            }
            object instance = NewInstance(type);
            CopyFields(value, instance, type, map);
            return instance;
        }

        internal static object NewInstance(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
