/*
 * Prepares the Utage engine as a procedure state. On entry it initializes analytics, turns on the
 * compass and gyro when a gyroscope is present, starts loading the "Tanling" scene additively and
 * looks up the resource module. Each update, after the scene has loaded, it finds the
 * AdvEngineStarter and AdvEngine objects, stores them in static fields on ResourceModule and asks
 * for the asset manifest. Once the manifest is present, it unloads the manifest download and
 * switches the procedure FSM to ProcedureUtageStart. On leave it starts the engine load coroutine
 * and unloads the "Start" scene.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utage;

namespace GarmeVio.Core
{
    public class ProcedurePrepare : ProcedureBase
    {
        private ResourceModule resourceModule;
        private AsyncOperation loadSceneOperation;
        private bool prepare;

        protected internal override void OnEnter(IFsm<IProcedure> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            GameAnalyticsSDK.GameAnalytics.Initialize();
            if (SystemInfo.supportsGyroscope)
            {
                Input.compass.enabled = true;
                Input.gyro.enabled = true;
            }
            loadSceneOperation = SceneManager.LoadSceneAsync("Tanling", LoadSceneMode.Additive);
            resourceModule = App.Instance.Get<IResourceModule>() as ResourceModule;
        }

        protected internal override void OnUpdate(IFsm<IProcedure> procedureOwner)
        {
            base.OnUpdate(procedureOwner);
            // The prepare flag makes the manifest load happen only once, and until both objects
            // are found the lookup is retried every frame.
            if (loadSceneOperation.isDone && !prepare && resourceModule != null)
            {
                ResourceModule.engineStarter = UnityEngine.Object.FindObjectOfType<AdvEngineStarter>();
                ResourceModule.engine = UnityEngine.Object.FindObjectOfType<AdvEngine>();
                if (ResourceModule.engineStarter != null && ResourceModule.engine != null)
                {
                    resourceModule.LoadUtageAssetManifest();
                    prepare = true;
                }
            }
            // This is checked every frame, separately from the block above, because the manifest
            // can arrive in a later frame.
            if (resourceModule != null && ResourceModule.engineStarter != null && ResourceModule.engine != null && ResourceModule.UtageAssetBundleManifest != null) {
                resourceModule.UnLoadManifestWWW();
                FsmModule fm = App.Instance.Get<IFsmModule>() as FsmModule;
                ChangeState(fm.GetFsm<IProcedure>(), typeof(ProcedureUtageStart));
            }
        }

        protected internal override void OnLeave(IFsm<IProcedure> procedureOwner, bool isShutdown)
        {
            base.OnLeave(procedureOwner, isShutdown);
            if (ResourceModule.engineStarter != null) {
                App.Instance.StartCoroutine(ResourceModule.engineStarter.LoadEngineAsync(null));
                SceneManager.UnloadSceneAsync("Start");
            }
        }
    }
}
