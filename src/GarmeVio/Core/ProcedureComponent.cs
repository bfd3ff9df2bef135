using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarmeVio.Core
{
    /// <summary>
    /// 流程组件：按名称创建流程并启动入口流程
    /// </summary>
    public class ProcedureComponent : MonoBehaviour
    {
        public void SetProcedure(string[] procedureNames, string entranceProcedure)
        {
            List<IProcedure> procedures = new List<IProcedure>();
            Type entranceType = Util.GetType(entranceProcedure);
            bool hasEntrance = false;
            for (int i = 0; i < procedureNames.Length; i++)
            {
                Type type = Util.GetType(procedureNames[i]);
                if (type == null || !typeof(ProcedureBase).IsAssignableFrom(type) || type.IsAbstract)
                {
                    Debug.LogError("Not find procedure: " + procedureNames[i]);
                    continue;
                }
                procedures.Add((IProcedure)Activator.CreateInstance(type));
                hasEntrance |= type == entranceType;
            }

            IProcedureModule procedureModule = App.Instance.Get<IProcedureModule>();
            procedureModule.Initialize(App.Instance.Get<IFsmModule>(), procedures.ToArray());
            if (!hasEntrance)
            {
                Debug.LogError("Entrance procedure is invalid: " + entranceProcedure);
                return;
            }
            procedureModule.StartProcedure(entranceType);
        }
    }
}
