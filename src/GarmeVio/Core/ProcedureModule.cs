/*
 * Runs the game's procedures as states of an IProcedure state machine kept by the state machine
 * module. ProcedureBase forwards the machine's enter, update and leave calls to virtual hooks that
 * procedures override, and ChangeState moves to another procedure. ProcedureModule only creates
 * and starts that machine; the machine's updates come from FsmModule.Update.
 */
using System;
using System.Collections;

namespace GarmeVio.Core
{
    /// <summary>
    /// 流程：流程状态机的状态
    /// </summary>
    public interface IProcedure
    {
    }

    /// <summary>
    /// 流程基类
    /// </summary>
    public abstract class ProcedureBase : IProcedure, IFsmState<IProcedure>
    {
        protected internal virtual void OnEnter(IFsm<IProcedure> procedureOwner)
        {
        }

        protected internal virtual void OnUpdate(IFsm<IProcedure> procedureOwner)
        {
        }

        protected internal virtual void OnLeave(IFsm<IProcedure> procedureOwner, bool isShutdown)
        {
        }

        /// <summary>
        /// The current procedure leaves before the next one enters.
        /// </summary>
        protected void ChangeState(IFsm<IProcedure> procedureOwner, Type stateType)
        {
            procedureOwner.ChangeState(stateType);
        }

        void IFsmState<IProcedure>.OnEnter(IFsm<IProcedure> fsm)
        {
            OnEnter(fsm);
        }

        void IFsmState<IProcedure>.OnUpdate(IFsm<IProcedure> fsm)
        {
            OnUpdate(fsm);
        }

        void IFsmState<IProcedure>.OnLeave(IFsm<IProcedure> fsm, bool isShutdown)
        {
            OnLeave(fsm, isShutdown);
        }
    }

    /// <summary>
    /// 流程模块接口
    /// </summary>
    public interface IProcedureModule : IModule
    {
        void Initialize(IFsmModule fsmModule, params IProcedure[] procedures);
        void StartProcedure(Type procedureType);
    }

    /// <summary>
    /// 流程模块，流程状态机建在状态机模块上
    /// </summary>
    public class ProcedureModule : IProcedureModule
    {
        private IFsm<IProcedure> procedureFsm;
        private float initProgress = 0f;

        public float InitProgress
        {
            get { return initProgress; }
        }

        public IEnumerator Init()
        {
            initProgress = 1f;
            yield break;
        }

        public void Start()
        {
        }

        public void Update()
        {
        }

        public void Disable()
        {
        }

        public void Initialize(IFsmModule fsmModule, params IProcedure[] procedures)
        {
            // With an IProcedure array, T is inferred as IProcedure, the type Program's
            // CurrentProcedure looks up; a second call replaces the machine.
            procedureFsm = fsmModule.CreateFsm(procedures);
        }

        public void StartProcedure(Type procedureType)
        {
            // Needs Initialize to have run first, and procedureType must be the class of one of
            // the given procedures.
            procedureFsm.Start(procedureType);
        }
    }
}
