/*
 * Serialized window settings stored on the prefab: layer type, open mode, window class name, and a
 * list of named child objects that Init turns into a dictionary. It also holds the start and
 * disable tween lists that UIModule refills on each show and close and rewinds when the window is
 * pooled, so they stay with the GameObject across reopens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace GarmeVio.Core
{
    /// <summary>
    /// 附加到UI资源上的脚本，用于管理子物体和动画
    /// </summary>
    public class UIWindowComponent : MonoBehaviour
    {
        /// <summary>
        /// UI展示类型
        /// </summary>
        [SerializeField]
        public UIType uiType;

        /// <summary>
        /// 弹出方式
        /// </summary>
        [SerializeField]
        public UIMode uiMode;

        /// <summary>
        /// 参数
        /// </summary>
        public string paramJson;

        /// <summary>
        ///ui类名
        /// </summary>
        [HideInInspector]
        [SerializeField]
        public string uiWindowName;

        /// <summary>
        /// 所有唯一物体列表
        /// </summary>
        [HideInInspector]
        [SerializeField]
        public UIObject[] allUIObject;

        /// <summary>
        /// 所有唯一物体字典
        /// </summary>
        public Dictionary<string, GameObject> allUIObjectDictionary;

        /// <summary>
        /// 打开动画
        /// </summary>
        [HideInInspector]
        public List<Tween> startTween = new List<Tween>();
        
        /// <summary>
        /// 销毁动画
        /// </summary>
        [HideInInspector]
        public List<Tween> disableTween = new List<Tween>();

        /// <summary>
        /// 初始化资源，绑定物体名称和对应物体
        /// </summary>
        public void Init()
        {
            // Built only once: skipped when a dictionary already exists, so pooled reopens reuse
            // it, and skipped when the list is null or empty, leaving the dictionary null.
            if(allUIObjectDictionary == null && allUIObject != null && allUIObject.Length > 0)
            {
                allUIObjectDictionary = new Dictionary<string, GameObject>();
                for (int i = 0; i < allUIObject.Length; ++i)
                {
                    // Indexer assignment lets a repeated name overwrite the earlier entry instead
                    // of throwing.
                    allUIObjectDictionary[allUIObject[i].name] = allUIObject[i].uiObject;
                }                
            }
        }

        /// <summary>
        /// UI唯一子对象
        /// </summary>
        [Serializable]
        public class UIObject
        {
            public string name;
            public GameObject uiObject;
            public UIObject(string objName, GameObject obj)
            {
                name = objName;
                uiObject = obj;
            }
        }
    }
}
