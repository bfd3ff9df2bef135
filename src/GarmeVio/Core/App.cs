/*
 * Creates the bound modules, initializes them one after another inside Unity's Start coroutine,
 * and ticks them each frame once all are ready. Modules are created, started and updated in bind
 * order and disabled in reverse; only initialization follows PriorityAttribute. The static
 * instance set in Create is how other code reaches the modules through Get.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace GarmeVio.Core
{
    /// <summary>
    /// 框架入口：创建绑定的模块，按优先级初始化，之后每帧更新
    /// </summary>
    public class App : MonoBehaviour
    {
        private static App instance;

        private AppConfig appConfig;
        private Dictionary<Type, IModule> modules = new Dictionary<Type, IModule>();
        private List<IModule> moduleList = new List<IModule>();
        /// <summary>
        /// Set only after all Inits and Starts have run; Update does nothing until then.
        /// </summary>
        private bool inited;
        private float progress;

        public static App Instance
        {
            get { return instance; }
        }

        public bool isInited
        {
            get { return inited; }
        }

        public float Progress
        {
            get { return progress; }
        }

        public AppConfig AppConfig
        {
            get { return appConfig; }
        }

        public static App Create(GameObject go, BindData bindData)
        {
            App app = go.AddComponent<App>();
            // The object leaves the scene it was made in, so the app outlives the "Start" scene.
            DontDestroyOnLoad(go);
            instance = app;
            app.appConfig = AppConfig.Load();
            foreach (KeyValuePair<Type, Type> bind in bindData.Binds)
            {
                // BindData's new() constraint guarantees a parameterless constructor here. Binding
                // one interface twice keeps both modules in the list, so both run, but Get returns
                // the later one.
                IModule module = (IModule)Activator.CreateInstance(bind.Value);
                app.modules[bind.Key] = module;
                app.moduleList.Add(module);
            }
            return app;
        }

        public T Get<T>() where T : class
        {
            IModule module;
            modules.TryGetValue(typeof(T), out module);
            return module as T;
        }

        private IEnumerator Start()
        {
            // OrderBy is stable: modules without [Priority] on Init keep their bind order, after the others.
            List<IModule> initOrder = moduleList.OrderBy(GetPriority).ToList();

            for (int i = 0; i < initOrder.Count; i++)
            {
                IEnumerator init = initOrder[i].Init();
                while (init.MoveNext())
                {
                    UpdateProgress();
                    // Values an Init yields go straight to Unity, so a module can wait on anything
                    // a coroutine may yield.
                    yield return init.Current;
                }
                UpdateProgress();
                // One frame passes between modules even when an Init ends without yielding.
                yield return null;
            }

            for (int i = 0; i < moduleList.Count; i++)
            {
                moduleList[i].Start();
            }
            progress = 1f;
            inited = true;
        }

        private void Update()
        {
            if (!inited)
            {
                return;
            }
            for (int i = 0; i < moduleList.Count; i++)
            {
                moduleList[i].Update();
            }
        }

        private void OnDestroy()
        {
            for (int i = moduleList.Count - 1; i >= 0; i--)
            {
                moduleList[i].Disable();
            }
            if (instance == this)
            {
                instance = null;
            }
        }

        private void UpdateProgress()
        {
            float total = 0f;
            for (int i = 0; i < moduleList.Count; i++)
            {
                total += moduleList[i].InitProgress;
            }
            // This is the mean of the modules' progress: three modules at 1, 0.5 and 0 give 0.5.
            // It is only called in the init loop, so the list isn't empty.
            progress = total / moduleList.Count;
        }

        private static int GetPriority(IModule module)
        {
            PriorityAttribute attribute = module.GetType().GetMethod("Init", Type.EmptyTypes).GetCustomAttribute<PriorityAttribute>();
            return attribute == null ? int.MaxValue : attribute.Priority;
        }
    }
}
