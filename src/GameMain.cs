/*
 * Boots the app: binds module interfaces to implementations, creates the App on this GameObject,
 * updates a slider and percentage label every frame until the app reports it is initialized, then
 * adds a ProcedureComponent started with the configured procedures and entrance procedure.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using GarmeVio.Core;
public class GameMain : MonoBehaviour {
    
    public Slider slider;
    public Text progress;

    private IEnumerator Start()
    {
        
        BindData bindData = new BindData();
        bindData.Bind<IFsmModule, FsmModule>();
        bindData.Bind<IProcedureModule, ProcedureModule>();
        bindData.Bind<IResourceModule, ResourceModule>();
        bindData.Bind<IUIModule, UIModule>();

        
        var app = App.Create(gameObject, bindData);

        slider.value = 0f;
        progress.text = "0%";
        
        while (!app.isInited)
        {
            slider.value = app.Progress;
            // "F2" keeps two decimals, so a Progress of 0.4567 shows as "45.67%".
            progress.text = (app.Progress*100f).ToString("F2")+"%";
            yield return null;
        }
        slider.value = 1f;
        progress.text = "100%";
        
        var procedure = gameObject.AddComponent<ProcedureComponent>();
        procedure.SetProcedure(app.AppConfig.availableProcedures, app.AppConfig.entranceProcedure); 
        
    }
    
    
}
