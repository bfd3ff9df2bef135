/*
 * Builds a single screen-space UI root (a canvas, an orthographic camera, five stacked layer
 * transforms and an event system), then opens, hides, closes and pools windows on it. A window is
 * a prefab carrying UIWindowComponent. Opening reuses a pooled GameObject from recycleUI or loads
 * the prefab through the resource module; CreateUIWindow then attaches the UIWindowBase subclass,
 * registers it in allUI and parents it to the layer for its uiType, and ShowUI plays its "start"
 * tweens. showUIStack and hideUIStack track which windows are visible and which a HideOther window
 * has hidden, while the four type stacks mirror the visible windows per layer. Closing plays the
 * "disable" tweens, then parks the GameObject on the recycle layer and destroys only the window
 * component. Init must run before any other method, since it creates the stacks and dictionaries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using DG.Tweening;

namespace GarmeVio.Core
{
    /// <summary>
    /// UI模块，由框架加载唯一实例
    /// </summary>
    public class UIModule : IUIModule
    {
        #region 公共变量
        public GameObject moduleObject;                     // 模块物体
        public Camera uiCamera;                             // UI相机，正交相机
        public Canvas canvas;                               // 唯一实例物体
        /// <summary>
        /// Windows whose close has finished are parked here, inactive, with their UIWindowComponent
        /// still attached; recycleUI points at them so a later open reuses the GameObject instead
        /// of loading the prefab again.
        /// </summary>
        public Transform recycleUILayer;                    // 回收UI层物体
        public Transform fixedUILayer;                      // 固定UI层物体
        public Transform normalUILayer;                     // 常规UI层物体
        public Transform popUILayer;                        // 弹出UI层物体
        public Transform topUILayer;                        // 置顶UI层物体
        #endregion

        #region 私有变量
        private float initProgress = 0;                     // 初始化进度
        private string progressDesc = string.Empty;         // 初始化描述

        /// <summary>
        /// The four type stacks hold visible windows per layer. SetLayer and ShowOtherUI push onto
        /// them, HideOtherUI and RemoveUIFromStack pop them, and CloseAllUI clears them; a window
        /// hidden by HideOtherUI is tracked only in hideUIStack.
        /// </summary>
        private Stack<UIWindowBase> fixedUIStack;           // 固定层UI堆栈
        private Stack<UIWindowBase> normalUIStack;          // 常规层UI堆栈
        private Stack<UIWindowBase> popUIStack;             // 弹出层UI堆栈
        private Stack<UIWindowBase> topUIStack;             // 置顶层UI堆栈

        /// <summary>
        /// Visible windows in open order, newest on top. HideOtherUI moves all of them into
        /// hideUIStack keeping that order, and ShowOtherUI moves them back.
        /// </summary>
        private Stack<UIWindowBase> showUIStack;            // 显示界面UI堆栈
        private Stack<UIWindowBase> hideUIStack;            // 隐藏界面UI堆栈

        /// <summary>
        /// Keys differ by caller: CloseUI pools under the runtime type name, CloseAllUI under the
        /// allUI key, and OpenUIAsync looks up the requested uiName.
        /// </summary>
        private Dictionary<string, UIWindowComponent> recycleUI;  // 回收UI容器
        /// <summary>
        /// Every registered window, keyed by its UIWindowComponent.uiWindowName; CreateUIWindow
        /// adds the entry, and it is removed as soon as a close starts, or by CloseAllUI.
        /// </summary>
        private Dictionary<string, UIWindowBase> allUI;           // 所有UI容器

        /// <summary>
        /// Stays set for the whole open, including an asynchronous load; while it is set, further
        /// OpenUIAsync calls return at once.
        /// </summary>
        private bool isLoading;                             // 正在加载界面
        /// <summary>
        /// Set by CloseUI and cleared only when DisableUI finishes, which can be after the longest
        /// disable tween ends; CloseUI calls made in between do nothing.
        /// </summary>
        private bool isClosing;                             // 正在关闭界面
        #endregion

        #region 公共属性
        /// <summary>
        /// 获取初始化进度
        /// </summary>
        public float InitProgress { get { return initProgress; } }

        /// <summary>
        /// 获取初始化描述
        /// </summary>
        public string ProgressDesc { get { return progressDesc; } }

        /// <summary>
        /// 模块名称
        /// </summary>
        public string ModuleName { get { return "UI模块"; } }
        #endregion

        #region 入口
        /// <summary>
        /// 模块初始化
        /// </summary>
        public IEnumerator Init()
        {
            initProgress = 0;                    
            isLoading = false;
            isClosing = false;

            
            // The root carries the Canvas itself and is kept across scene loads; the camera,
            // layers and EventSystem become its children, so they persist with it.
            moduleObject = new GameObject("[UIModule]", typeof(Canvas));            // 创建模块物体
            GameObject.DontDestroyOnLoad(moduleObject);                             // 跳转场景物体不会销毁      
            GameObject cameraObject = new GameObject("[UICamera]", typeof(Camera)); // 创建UI相机
            uiCamera = cameraObject.GetComponent<Camera>();
            uiCamera.transform.SetParent(moduleObject.transform);
            uiCamera.transform.localPosition = new Vector3(0, 0, -1000);
            // A depth-only clear keeps what lower-depth cameras already drew, and depth 1 makes
            // this camera render after them, so the UI is drawn over the scene.
            uiCamera.clearFlags = CameraClearFlags.Depth;
            // 1 << 5 is the mask for layer index 5, Unity's built-in UI layer.
            uiCamera.cullingMask = 1 << 5;                                          // 渲染ui层
            uiCamera.useOcclusionCulling = false;
            uiCamera.allowHDR = false;
            uiCamera.allowMSAA = false;
            uiCamera.orthographic = true;
            uiCamera.orthographicSize = 5;
            uiCamera.depth = 1;

            canvas = moduleObject.GetComponent<Canvas>();            
            // ScreenSpaceCamera ties the canvas to uiCamera at planeDistance 100, so canvas
            // children render through that camera's culling mask and depth.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.pixelPerfect = false;
            canvas.planeDistance = 100;
            canvas.worldCamera = uiCamera;            
            moduleObject.AddComponent<GraphicRaycaster>();            
            CanvasScaler canvasScaler = moduleObject.AddComponent<CanvasScaler>();
            // The canvas scales from the 960×640 reference; e.g. at 1920×1280 every element is
            // drawn at twice its authored size.
            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            canvasScaler.referenceResolution = new Vector2(960, 640);
            
            fixedUIStack = new Stack<UIWindowBase>();
            normalUIStack = new Stack<UIWindowBase>();
            popUIStack = new Stack<UIWindowBase>();
            topUIStack = new Stack<UIWindowBase>();
            showUIStack = new Stack<UIWindowBase>();
            hideUIStack = new Stack<UIWindowBase>();
            recycleUI = new Dictionary<string, UIWindowComponent>();
            allUI = new Dictionary<string, UIWindowBase>();
            
            // 初始化层级
            recycleUILayer = new GameObject("[RecycleLayer]", typeof(RectTransform)).transform;
            // Each layer is moved to last sibling by SetRectTransform in creation order, so later
            // layers draw over earlier ones: recycle lowest, then fixed, normal, pop, and top
            // uppermost.
            recycleUILayer.SetParent(moduleObject.transform);
            SetRectTransform(recycleUILayer.GetComponent<RectTransform>());

            fixedUILayer = new GameObject("[FixedLayer]", typeof(RectTransform)).transform;
            fixedUILayer.SetParent(moduleObject.transform);
            SetRectTransform(fixedUILayer.GetComponent<RectTransform>());

            normalUILayer = new GameObject("[NormalLayer]", typeof(RectTransform)).transform;
            normalUILayer.SetParent(moduleObject.transform);
            SetRectTransform(normalUILayer.GetComponent<RectTransform>());

            popUILayer = new GameObject("[PopUpLayer]", typeof(RectTransform)).transform;
            popUILayer.SetParent(moduleObject.transform);
            SetRectTransform(popUILayer.GetComponent<RectTransform>());

            topUILayer = new GameObject("[TopbarLayer]", typeof(RectTransform)).transform;
            topUILayer.SetParent(moduleObject.transform);
            SetRectTransform(topUILayer.GetComponent<RectTransform>());

            // 创建EventSystem
            GameObject goEventSys = new GameObject("[EventSystem]", typeof(EventSystem), typeof(StandaloneInputModule));
            goEventSys.transform.SetParent(moduleObject.transform);
            
            // Every step above is synchronous, so the coroutine ends in its first step with
            // progress already at 1.
            initProgress = 1;
            yield break;
        }
        #endregion
        
        #region 生命周期
        /// <summary>
        /// 模块开始
        /// </summary>
        public void Start() { }

        /// <summary>
        /// 模块更新
        /// </summary>
        public void Update() { }

        /// <summary>
        /// 模块停用
        /// </summary>
        public void Disable() { }
        #endregion
        
        #region 界面控制方法
        /// <summary>
        /// 异步打开继承自UIWindow的类型界面
        /// </summary>
        public void OpenUIAsync<T>(string paramJson, Action<UIWindowBase> callback = null) where T : UIWindowBase
        {
            // The type's simple name, e.g. "LoginWindow", becomes uiName and is used for both the
            // prefab path and the allUI lookup.
            string uiName = typeof(T).Name;
            OpenUIAsync(uiName, paramJson, callback);
        }

        /// <summary>
        /// 异步打开若干继承自UIWindow的类型界面
        /// </summary>
        public void OpenUIAsync(string uiName, string paramJson = null, Action<UIWindowBase> callback = null)
        {
            // This check comes before the repeat check, so a call dropped here gets no callback at
            // all, whereas a repeat open gets callback(null).
            if (isLoading)
            {
                return;
            }

            // CreateUIWindow registers windows under the prefab's uiWindowName, so this check
            // detects an open window only when that name equals uiName.
            if (allUI.ContainsKey(uiName))
            {
                Debug.LogError(string.Format("Repeat open:[{0}]", uiName));
                if (callback != null)
                    callback(null);
                return;
            }

            isLoading = true;
            UIWindowComponent uiAsset = null;
            UIWindowBase ui;

            // 回收池已有资源文件
            if (recycleUI.ContainsKey(uiName))
            {
                // The pooled object still has its UIWindowComponent; only the window component was
                // destroyed when it closed.
                uiAsset = recycleUI[uiName];
                // A window reopened before its close ended finishes that close first.
                foreach (Tween tween in uiAsset.disableTween)
                {
                    if (tween.IsPlaying())
                    {
                        // Completing a playing disable tween fires its onComplete. For the longest
                        // one, that is the callback DisableUI set, which rewinds the tweens, parks
                        // the object and clears isClosing before the object is reused here.
                        tween.Complete();
                    }
                }
                ui = CreateUIWindow(uiAsset.gameObject, uiName, paramJson);
                recycleUI.Remove(uiName);
                ShowUI(ui);
                // SetLayer inside CreateUIWindow already pushed the window onto its type stack;
                // here it joins showUIStack above the windows that are still visible.
                showUIStack.Push(ui);
                isLoading = false;
                if (callback != null)
                    callback(ui);
                return;
            }

            // 加载资源文件
            string uiPath = string.Format("UI/{0}.prefab", uiName);
            uiPath = uiPath.ToLower();
            var resourceManager = App.Instance.Get<IResourceModule>();
            // The inner LoadAsset callback is where the prefab is instantiated and shown and
            // isLoading is cleared, so isLoading stays set until that callback runs.
            var request = resourceManager.Load(uiPath, (loader) =>
            {
                            loader.LoadAsset((l) =>
                            {
                                WWWLoader resourceLoader = l as WWWLoader;
                                UnityEngine.Object obj = resourceLoader.Asset;
                                // The loaded asset is instantiated as a fresh GameObject here,
                                // unlike the reopen path above.
                                GameObject go = GameObject.Instantiate(obj) as GameObject;
                                UIWindowBase window = CreateUIWindow(go, uiName, paramJson);
                                // With a null window, the instance stays inactive and
                                // unregistered, and the callback still receives null.
                                if (window != null)
                                {
                                    ShowUI(window);
                                    showUIStack.Push(window);
                                }
                                isLoading = false;
                                if (callback != null)
                                    callback(window);
                            });
            });
            // No bundle of that name: the open ends here, as a repeat open does.
            if (request == null)
            {
                isLoading = false;
                if (callback != null)
                    callback(null);
            }
        }

        /// <summary>
        /// 关闭所有UI界面
        /// </summary>
        public void CloseAllUI()
        {
            // Pools every registered window at once without playing disable tweens: each
            // GameObject is deactivated and parked on the recycle layer, and only its UIWindowBase
            // is destroyed, so a reopen can attach a fresh one. DisableTweenComplete is not called
            // on this path.
            foreach (KeyValuePair<string, UIWindowBase> ui in allUI)
            {
                // Keys already pooled are skipped, because Dictionary.Add throws on a duplicate
                // key.
                if (!recycleUI.ContainsKey(ui.Key))
                {
                    recycleUI.Add(ui.Key, ui.Value.UIAsset);
                }

                // Start tweens are rewound, as DisableUI does, so they play again on the next open.
                foreach (Tween tween in ui.Value.UIAsset.startTween)
                {
                    tween.Rewind(true);
                }
                ui.Value.gameObject.SetActive(false);
                ui.Value.gameObject.transform.SetParent(recycleUILayer.transform);
                SetRectTransform(ui.Value.gameObject.transform as RectTransform);
                // Unity defers Destroy to the end of the frame, so the window component remains
                // readable for the rest of this loop.
                GameObject.Destroy(ui.Value);
            }
            // Every stack is emptied, hideUIStack included; windows hidden by a HideOther window
            // are pooled above as well, since they are still in allUI.
            fixedUIStack.Clear();
            normalUIStack.Clear();
            popUIStack.Clear();
            topUIStack.Clear();
            showUIStack.Clear();
            hideUIStack.Clear();
            allUI.Clear();
        }

        /// <summary>
        /// 关闭继承自UIWindow的类型界面
        /// </summary>
        public void CloseUI<T>() where T : UIWindowBase
        {
            CloseUI(typeof(T).Name);
        }

        /// <summary>
        /// 关闭若干继承自UIWindow的类型界面
        /// </summary>
        public void CloseUI(string uiName)
        {
            if (isClosing)
            {
                return;
            }

            // Unknown names are ignored and leave isClosing false.
            if (allUI.ContainsKey(uiName))
            {
                isClosing = true;
                UIWindowBase ui = allUI[uiName];
                // Pooled under the runtime type name, the same name OpenUIAsync<T> passes, so a
                // reopen by type finds the pooled object.
                if (!recycleUI.ContainsKey(ui.GetType().Name))
                {
                    recycleUI.Add(ui.GetType().Name, ui.UIAsset);
                }
                // A visible HideOther window restores the windows it hid before it is removed.
                // ShowOtherUI pushes them onto showUIStack above this window, and
                // RemoveUIFromStack then digs this window out from beneath them.
                if (ui.UIAsset.uiMode == UIMode.HideOther && ui.gameObject.activeSelf)
                {
                    ShowOtherUI();
                }
                if (allUI.ContainsKey(ui.GetType().Name))
                {
                    allUI.Remove(ui.GetType().Name);
                }
                
                // Stack removal runs before DisableUI because it chooses the stack by activeSelf,
                // and DisableUI deactivates the object, at the latest when its longest disable
                // tween ends.
                RemoveUIFromStack(ui);
                DisableUI(ui);
            }
        }

        /// <summary>
        /// 获取继承自UIWindow的类型界面
        /// </summary>
        public UIWindowBase GetUI<T>() where T : UIWindowBase
        {
            return GetUI(typeof(T).Name);
        }

        /// <summary>
        /// 获取若干继承自UIWindow的类型界面
        /// </summary>
        public UIWindowBase GetUI(string uiName)
        {
            UIWindowBase result = null;
            // Returns null for names that are not open, including windows whose close has started,
            // since they leave allUI at once.
            if (allUI.ContainsKey(uiName))
            {
                result = allUI[uiName];
            }
            return result;
        }
        #endregion

        #region 内部辅助方法
        /// <summary>
        /// 绑定UIWindowBase
        /// </summary>
        public UIWindowBase CreateUIWindow(GameObject go, string uiName, string paramJson)
        {
            // Deactivated first so nothing shows until ShowUI has started the start tweens and
            // reactivates it.
            go.SetActive(false);
            UIWindowComponent ui = go.GetComponent<UIWindowComponent>();
            // Init builds the named-object dictionary only once per component, so a pooled object
            // reused here keeps its existing dictionary.
            ui.Init();
            ui.paramJson = paramJson;
            // HideOther and CloseOther act on the windows already open before this window is
            // registered, so a window is never hidden or pooled by its own mode.
            if (ui.uiMode == UIMode.HideOther)
            {
                HideOtherUI();
            }
            if (ui.uiMode == UIMode.CloseOther)
            {
                CloseAllUI();
            }
            // The class is resolved from the serialized uiWindowName, not from uiName, and a new
            // component is added on every open, including reopens of pooled objects.
            UIWindowBase window = go.AddComponent(Util.GetType(ui.uiWindowName)) as UIWindowBase;
            if (window == null)
            {
                Debug.LogError("Not find UIWindow: " + uiName);
                return null;
            }
            // Dictionary.Add throws if uiWindowName is already registered; the repeat-open check
            // in OpenUIAsync guards this only when the names agree.
            allUI.Add(ui.uiWindowName, window);
            SetLayer(window);
            return window;
        }

        /// <summary>
        /// 播放UI动画，显示界面
        /// </summary>
        private void ShowUI(UIWindowBase ui)
        {
            // Rebuilt on each show so the list holds only the tweens started this time; DisableUI
            // and CloseAllUI rewind them later.
            ui.UIAsset.startTween.Clear();
            float maxDuration = 0;
            Tween maxTimeTween = null;
            // includeInactive is true because the window object is still inactive here, having
            // been deactivated in CreateUIWindow.
            DOTweenAnimation[] animations = ui.GetComponentsInChildren<DOTweenAnimation>(true);
            for (int i = 0; i < animations.Length; i++)
            {
                // DOPlayById plays this animation's tweens whose id is "start"; the loop below
                // picks those same tweens out of GetTweens by id.
                animations[i].DOPlayById("start");
                List<Tween> childTweens = animations[i].GetTweens();
                for (int j = 0; j < childTweens.Count; j++)
                {
                    Tween childTween = childTweens[j];
                    if (childTween == null || childTween.id == null)
                    {
                        continue;
                    }
                    string id = childTween.id.ToString();
                    if (!id.Equals("start"))
                    {
                        continue;
                    }
                    ui.UIAsset.startTween.Add(childTween);
                    // Length includes loops and delay: e.g. tween A, 0.3s with a 0.2s delay,
                    // scores 0.5 and beats tween B, 0.4s with no delay, so A gets the completion
                    // callback. A tween scoring 0 cannot be chosen.
                    if (maxDuration < childTween.Duration(true) + childTween.Delay())
                    {
                        maxDuration = childTween.Duration(true) + childTween.Delay();
                        maxTimeTween = childTween;
                    }
                }
            }
            if (!ui.gameObject.activeSelf)
            {
                ui.gameObject.SetActive(true);
            }
            if (maxTimeTween != null)
            {
                // Assigning onComplete replaces any callback the tween already had; if no start
                // tween has a positive length, StartTweenComplete runs at once.
                maxTimeTween.onComplete = ui.StartTweenComplete;
            }
            else
            {
                ui.StartTweenComplete();
            }
        }

        /// <summary>
        /// 播放UI动画，隐藏界面
        /// </summary>
        private void DisableUI(UIWindowBase ui)
        {
            ui.UIAsset.disableTween.Clear();
            float maxDuration = 0;
            Tween maxTimeTween = null;
            // Unlike ShowUI, inactive children are skipped here, so their disable tweens neither
            // play nor count toward the longest.
            DOTweenAnimation[] animations = ui.GetComponentsInChildren<DOTweenAnimation>();
            for (int i = 0; i < animations.Length; i++)
            {
                List<Tween> childTweens = animations[i].GetTweens();
                for (int j = 0; j < childTweens.Count; j++)
                {
                    animations[i].DOPlayById("disable");
                    Tween childTween = childTweens[j];
                    if (childTween == null || childTween.id == null)
                    {
                        continue;
                    }
                    string id = childTween.id.ToString();
                    if (!id.Equals("disable"))
                    {
                        continue;
                    }
                    ui.UIAsset.disableTween.Add(childTween);
                    if (maxDuration < childTween.Duration(true) + childTween.Delay())
                    {
                        maxDuration = childTween.Duration(true) + childTween.Delay();
                        maxTimeTween = childTween;
                    }
                }
            }
            // The longest disable tween's onComplete does the cleanup, so the object stays visible
            // and isClosing stays true until it ends; without disable tweens the same steps run
            // immediately in the else branch.
            if (maxTimeTween != null)
            {
                maxTimeTween.onComplete = delegate ()
                {
                    foreach (Tween tween in ui.UIAsset.startTween)
                    {
                        // Rewinding the start and disable tweens returns the animated properties
                        // to their initial values, so the next ShowUI starts from the authored
                        // state.
                        tween.Rewind(true);
                    }
                    foreach (Tween tween in ui.UIAsset.disableTween)
                    {
                        tween.Rewind(true);
                    }
                    // DisableTweenComplete runs while the component still exists; Destroy then
                    // removes only the window component, leaving the GameObject and its
                    // UIWindowComponent pooled under recycleUILayer.
                    ui.DisableTweenComplete();
                    if (ui.gameObject.activeSelf)
                    {
                        ui.gameObject.SetActive(false);
                    }                    
                    ui.gameObject.transform.SetParent(recycleUILayer.transform);
                    SetRectTransform(ui.gameObject.transform as RectTransform);
                    GameObject.Destroy(ui);
                    isClosing = false;
                };
            }
            else
            {
                foreach (Tween tween in ui.UIAsset.startTween)
                {
                    tween.Rewind(true);
                }
                foreach (Tween tween in ui.UIAsset.disableTween)
                {
                    tween.Rewind(true);
                }
                ui.DisableTweenComplete();
                if (ui.gameObject.activeSelf)
                {
                    ui.gameObject.SetActive(false);
                }                
                ui.gameObject.transform.SetParent(recycleUILayer.transform);
                SetRectTransform(ui.gameObject.transform as RectTransform);
                GameObject.Destroy(ui);
                isClosing = false;
            }            
        }

        /// <summary>
        /// 弹出隐藏其他界面
        /// </summary>
        private void HideOtherUI()
        {
            // Pops every visible window, deactivates it and pops one entry off the stack for its
            // uiType. That is the top entry, not a search, and Stack.Pop throws if that stack is
            // empty.
            Stack<UIWindowBase> tempStack = new Stack<UIWindowBase>();
            while (showUIStack.Count > 0)
            {
                UIWindowBase ui = showUIStack.Pop();
                if (ui.gameObject.activeSelf)
                {                    
                    ui.gameObject.SetActive(false);
                }
                switch (ui.UIAsset.uiType)
                {
                    case UIType.Fixed:
                        fixedUIStack.Pop();
                        break;
                    case UIType.Normal:
                        normalUIStack.Pop();
                        break;
                    case UIType.Pop:
                        popUIStack.Pop();
                        break;
                    case UIType.Top:
                        topUIStack.Pop();
                        break;
                }
                tempStack.Push(ui);
            }
            // The temporary stack reverses the order twice, so hideUIStack keeps the original
            // order: show [A, B] with B on top becomes hide [A, B] with B on top.
            while (tempStack.Count > 0)
            {
                hideUIStack.Push(tempStack.Pop());
            }
        }

        /// <summary>
        /// 弹回显示其他界面
        /// </summary>
        private void ShowOtherUI()
        {
            // Reactivates hidden windows from the top of hideUIStack and pushes each back onto its
            // type stack.
            Stack<UIWindowBase> tempStack = new Stack<UIWindowBase>();
            while (hideUIStack.Count > 0)
            {
                UIWindowBase ui = hideUIStack.Pop();
                if (!ui.gameObject.activeSelf)
                {                    
                    ui.gameObject.SetActive(true);
                }
                switch (ui.UIAsset.uiType)
                {
                    case UIType.Fixed:
                        fixedUIStack.Push(ui);
                        break;
                    case UIType.Normal:
                        normalUIStack.Push(ui);
                        break;
                    case UIType.Pop:
                        popUIStack.Push(ui);
                        break;
                    case UIType.Top:
                        topUIStack.Push(ui);
                        break;
                }
                tempStack.Push(ui);
                // Stops after restoring the first HideOther window, so nested hides unwind one
                // level: with hide stack C, B (HideOther), A from the top, C and B return and A
                // stays hidden behind B.
                if (ui.UIAsset.uiMode == UIMode.HideOther)
                {
                    break;
                }
            }
            // The double reversal puts the restored windows onto showUIStack in their original
            // order, above anything already there.
            while (tempStack.Count > 0)
            {
                showUIStack.Push(tempStack.Pop());
            }
        }

        /// <summary>
        /// 置为Rect Transform标准状态
        /// </summary>
        private void SetRectTransform(RectTransform rectTransform)
        {
            // Anchors at 0 and 1 with zero sizeDelta and zero position stretch the rect to fill
            // its parent exactly.
            rectTransform.localScale = Vector3.one;
            rectTransform.sizeDelta = Vector2.zero;
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector3.one;
            rectTransform.sizeDelta = Vector2.zero;
            rectTransform.anchoredPosition = Vector3.zero;
            // Moving to last sibling draws it above its siblings; this gives the layer order built
            // in Init and puts the newest window on top within a layer.
            rectTransform.SetAsLastSibling();
        }

        /// <summary>
        /// 设置UI所在层级
        /// </summary>
        private void SetLayer(UIWindowBase ui)
        {
            // SetParent keeps the world position by default, so the rect is reset after
            // reparenting to fill the layer.
            RectTransform rectTransform = ui.GetComponent<RectTransform>();
            switch (ui.UIAsset.uiType)
            {
                case UIType.Fixed:
                    ui.transform.SetParent(fixedUILayer);
                    fixedUIStack.Push(ui);
                    break;
                case UIType.Normal:
                    ui.transform.SetParent(normalUILayer);
                    normalUIStack.Push(ui);
                    break;
                case UIType.Pop:
                    ui.transform.SetParent(popUILayer);
                    popUIStack.Push(ui);
                    break;
                case UIType.Top:
                    ui.transform.SetParent(topUILayer);
                    topUIStack.Push(ui);
                    break;
            }
            SetRectTransform(rectTransform);
        }

        /// <summary>
        /// 移除ui从堆栈
        /// </summary>
        private void RemoveUIFromStack(UIWindowBase ui)
        {
            Stack<UIWindowBase> closeStack = null;
            // activeSelf tells where the window is tracked: a visible window sits in showUIStack
            // and its type stack, while one hidden by HideOtherUI sits only in hideUIStack.
            if (ui.gameObject.activeSelf)
            {
                switch (ui.UIAsset.uiType)
                {
                    case UIType.Fixed:
                        closeStack = fixedUIStack;
                        break;
                    case UIType.Normal:
                        closeStack = normalUIStack;
                        break;
                    case UIType.Pop:
                        closeStack = popUIStack;
                        break;
                    case UIType.Top:
                        closeStack = topUIStack;
                        break;
                }
                Stack<UIWindowBase> tempStack = new Stack<UIWindowBase>();
                // Pops entries into tempStack until the first one with the same UIName, drops it
                // and pushes the others back, so the rest keep their order; e.g. show [A, B, C]
                // with C on top, removing B leaves [A, C].
                while (showUIStack.Count > 0)
                {
                    if (showUIStack.Peek().UIName.Equals(ui.UIName))
                    {
                        showUIStack.Pop();
                        if (tempStack.Count > 0)
                        {
                            while (tempStack.Count > 0)
                            {
                                showUIStack.Push(tempStack.Pop());
                            }
                        }
                        break;
                    }
                    tempStack.Push(showUIStack.Pop());
                }
            }
            else
            {
                closeStack = hideUIStack;
            }
            // The same search removes the first match, compared by UIName (the serialized window
            // name), from the chosen stack.
            Stack<UIWindowBase> stack = new Stack<UIWindowBase>();
            while (closeStack.Count > 0)
            {
                if (closeStack.Peek().UIName.Equals(ui.UIName))
                {
                    closeStack.Pop();
                    if (stack.Count > 0)
                    {
                        while (stack.Count > 0)
                        {
                            closeStack.Push(stack.Pop());
                        }
                    }
                    break;
                }
                stack.Push(closeStack.Pop());
            }
        }
        #endregion
    }
}
