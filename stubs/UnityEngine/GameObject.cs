// Stand-in for Unity's GameObject: a headless object holding components, with Unity's activation rules.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool template;
        internal string sceneName;
        private Transform trans;
        private bool active = true;

        public string tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            template = Host.buildingTemplate;
            bool rect = false;
            foreach (Type type in components)
            {
                rect |= type == typeof(RectTransform) || Host.Requires(type, typeof(RectTransform));
            }
            trans = rect ? new RectTransform() : new Transform();
            trans.owner = this;
            this.components.Add(trans);
            if (!template)
            {
                sceneName = SceneManagement.SceneManager.activeSceneName;
                Host.objects.Add(this);
            }
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform
        {
            get { return trans; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); }
        }

        internal bool Live
        {
            get { return !template && !destroyed; }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            List<GameObject> before = new List<GameObject>();
            Host.Walk(this, go => { if (go.activeInHierarchy) before.Add(go); });
            active = value;
            if (template)
            {
                return;
            }
            Host.Walk(this, go =>
            {
                bool now = go.activeInHierarchy;
                if (now != before.Contains(go))
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        Host.Activate(c, now);
                    }
                }
            });
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // A type that could not be found gives no component.
        public Component AddComponent(Type type)
        {
            if (type == null)
            {
                return null;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!(trans is RectTransform) && type == typeof(RectTransform))
                {
                    SwapToRect();
                }
                return trans;
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            component.owner = this;
            components.Add(component);
            if (!template && activeInHierarchy)
            {
                Host.Activate(component, true);
            }
            return component;
        }

        private void SwapToRect()
        {
            RectTransform rect = new RectTransform();
            rect.owner = this;
            rect.CopyFrom(trans);
            components[components.IndexOf(trans)] = rect;
            trans = rect;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Host.Walk(this, go =>
            {
                if (includeInactive || go.activeInHierarchy)
                {
                    list.AddRange(go.GetComponents<T>());
                }
            });
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too, while Unity's GetComponentInParent without
            // includeInactive finds components on active objects only.
            for (Transform t = trans; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour))
                {
                    continue;
                }
                MethodInfo method = Host.FindMethod(c.GetType(), methodName, value);
                if (method != null)
                {
                    received = true;
                    method.Invoke(c, method.GetParameters().Length == 1 ? new[] { value } : null);
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            // Matches the exact name only: Unity's GameObject.Find also takes a path such as
            // "Parent/Child", which finds nothing in this stub.
            return Host.LiveObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);
        }

        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            foreach (GameObject go in Host.LiveObjects())
            {
                if (go.activeInHierarchy && go.tag == tag)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
