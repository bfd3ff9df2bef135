/*
 * Builds the procedure instances from type names and starts the entrance one.
 */
using System;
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
            IProcedure[] procedures = new IProcedure[procedureNames.Length];
            for (int i = 0; i < procedureNames.Length; i++)
            {
                // Each name must be a full type name that Util.GetType finds, with a parameterless
                // constructor; the entrance must be one of these types, or starting it throws.
                procedures[i] = (IProcedure)Activator.CreateInstance(Util.GetType(procedureNames[i]));
            }

            IProcedureModule procedureModule = App.Instance.Get<IProcedureModule>();
            procedureModule.Initialize(App.Instance.Get<IFsmModule>(), procedures);
            procedureModule.StartProcedure(Util.GetType(entranceProcedure));
        }
    }
}
