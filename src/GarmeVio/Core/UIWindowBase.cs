/*
 * Base MonoBehaviour for a window's behaviour. UIModule.CreateUIWindow attaches it at runtime to a
 * prefab instance that already carries a UIWindowComponent. It lazily caches sibling components
 * and finds child objects either by the names registered in UIWindowComponent or by transform
 * path. It also exposes two virtual hooks that UIModule calls when the start and disable
 * animations end.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace GarmeVio.Core
{
    /// <summary>
    /// UI界面基类
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    [RequireComponent(typeof(GraphicRaycaster))]
    public class UIWindowBase : MonoBehaviour
    {
        #region 私有变量
        /// <summary>
        /// These caches are filled on first access by the properties below; GetComponent runs again
        /// only while a cache is null.
        /// </summary>
        private Canvas uiCanvas;
        private UIWindowComponent uiAsset;
        private RectTransform rectTransform;
        #endregion

        #region 公共属性
        /// <summary>
        /// 获取UI Canvas
        /// </summary>
        public Canvas UICanvas
        {
            get
            {
                if (uiCanvas == null)
                {
                    uiCanvas = this.GetComponent<Canvas>();
                }
                return uiCanvas;
            }
        }

        /// <summary>
        /// 获取UI资源
        /// </summary>
        public UIWindowComponent UIAsset
        {
            get
            {
                if (uiAsset == null)
                {
                    uiAsset = this.GetComponent<UIWindowComponent>();
                }
                return uiAsset;
            }
        }

        /// <summary>
        /// 获取RectTransform
        /// </summary>
        public RectTransform RectTransform
        {
            get
            {
                if (rectTransform == null)
                {
                    rectTransform = this.GetComponent<RectTransform>();
                }
                return rectTransform;
            }
        }

        public string UIName
        {
            get
            {
                // Comes from the serialized component, not the runtime type name; UIModule matches
                // stack entries by this value.
                return UIAsset.uiWindowName;
            }
        }
        #endregion

        #region 内部方法
        /// <summary>
        /// 开始动画结束回调
        /// </summary>
        public virtual void StartTweenComplete()
        {
        }

        /// <summary>
        /// 销毁动画结束回调
        /// </summary>
        public virtual void DisableTweenComplete()
        {
        }

        /// <summary>
        /// 获取唯一物体
        /// </summary>
        public GameObject GetUIObject(string name)
        {
            GameObject uiObject = null;
            // Returns null when the dictionary was never built (UIWindowComponent.Init skips a
            // null or empty list) or when the name is not registered.
            if (UIAsset.allUIObjectDictionary != null)
            {
                UIAsset.allUIObjectDictionary.TryGetValue(name, out uiObject);
            }
            return uiObject;
        }

        /// <summary>
        /// 过模糊匹配查找唯一物体上的某组件
        /// </summary>
        public T GetUIComponent<T>(string name) where T : UnityEngine.Object
        {
            GameObject uiObject = GetUIObject(name);
            if (null == uiObject)
            {
                return null;
            }
            return uiObject.GetComponent<T>();
        }

        /// <summary>
        /// 通过查找路径获取组件
        /// </summary>
        public object GetComponentFromPath(Type type, string uri, Transform findTrans)
        {
            // Transform.Find takes a slash path relative to findTrans, e.g. "Panel/Button";
            // GameObject is special-cased because it is not a component.
            Transform trans = findTrans.Find(uri);
            if (trans == null)
            {
                Debug.LogError(string.Format("[{0}]GetComponet Error: {1}", UIAsset.uiWindowName, uri));
                return null;
            }
            if (type == typeof(GameObject))
            {
                return trans.gameObject;
            }
            else
            {
                return trans.GetComponent(type);
            }
        }

        /// <summary>
        /// 通过查找路径获取组件
        /// </summary>
        public T GetPathComponentFromPath<T>(string uri, Transform findTrans) where T : UnityEngine.Object
        {
            // A null result casts to null for reference types, so a missing path returns null
            // after the logged error.
            return (T)GetComponentFromPath(typeof(T), uri, findTrans);
        }

        /// <summary>
        /// 关闭自身
        /// </summary>
        public void Close()
        {
            // Closes by runtime type name, the key CloseUI pools under; the module ignores the
            // call while another close is still running.
            IUIModule uiModule = App.Instance.Get<IUIModule>();
            uiModule.CloseUI(this.GetType().Name);
        }

        #endregion
    }
}
