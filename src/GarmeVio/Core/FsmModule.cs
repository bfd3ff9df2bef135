/*
 * Provides one state machine per state type, kept by FsmModule and stepped from its Update. Fsm<T>
 * holds one instance per concrete state class and calls that state's enter, update and leave hooks
 * through IFsmState<T>, so each state passed in must implement it. Start must come before
 * ChangeState, since ChangeState first leaves the current state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GarmeVio.Core
{
    /// <summary>
    /// 状态机：状态类型为T，同一时间只有一个当前状态
    /// </summary>
    public interface IFsm<T> where T : class
    {
        T CurrentState { get; }
        void Start(Type stateType);
        void ChangeState(Type stateType);
    }

    /// <summary>
    /// 状态机模块接口
    /// </summary>
    public interface IFsmModule : IModule
    {
        IFsm<T> CreateFsm<T>(params T[] states) where T : class;
        IFsm<T> GetFsm<T>() where T : class;
    }

    /// <summary>
    /// 状态生命周期，由状态机调用
    /// </summary>
    internal interface IFsmState<T> where T : class
    {
        void OnEnter(IFsm<T> fsm);
        void OnUpdate(IFsm<T> fsm);
        void OnLeave(IFsm<T> fsm, bool isShutdown);
    }

    internal abstract class FsmBase
    {
        public abstract void Update();
    }

    internal class Fsm<T> : FsmBase, IFsm<T> where T : class
    {
        private Dictionary<Type, T> states = new Dictionary<Type, T>();
        private T currentState;

        public Fsm(T[] allStates)
        {
            for (int i = 0; i < allStates.Length; i++)
            {
                // Keyed by the instance's own class, so two states of the same class leave only
                // the later one. Start and ChangeState take that class and throw
                // KeyNotFoundException for a class not given here.
                states[allStates[i].GetType()] = allStates[i];
            }
        }

        public T CurrentState
        {
            get { return currentState; }
        }

        public void Start(Type stateType)
        {
            currentState = states[stateType];
            ((IFsmState<T>)currentState).OnEnter(this);
        }

        public void ChangeState(Type stateType)
        {
            ((IFsmState<T>)currentState).OnLeave(this, false);
            // The old state has left with isShutdown false before this; a state may call
            // ChangeState from its own OnUpdate.
            currentState = states[stateType];
            ((IFsmState<T>)currentState).OnEnter(this);
        }

        public override void Update()
        {
            // Before Start there is no current state, so nothing is updated.
            if (currentState != null)
            {
                ((IFsmState<T>)currentState).OnUpdate(this);
            }
        }
    }

    /// <summary>
    /// 状态机模块，每个状态类型一个状态机，由模块更新驱动
    /// </summary>
    public class FsmModule : IFsmModule
    {
        private Dictionary<Type, FsmBase> fsms = new Dictionary<Type, FsmBase>();
        private List<FsmBase> updateList = new List<FsmBase>();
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
            // A copy, so a state may create a state machine while it is updated.
            updateList.Clear();
            // Machines run in the dictionary's enumeration order.
            updateList.AddRange(fsms.Values);
            for (int i = 0; i < updateList.Count; i++)
            {
                updateList[i].Update();
            }
        }

        public void Disable()
        {
        }

        public IFsm<T> CreateFsm<T>(params T[] states) where T : class
        {
            Fsm<T> fsm = new Fsm<T>(states);
            // Creating another machine for the same T replaces the first, which is then no longer
            // updated.
            fsms[typeof(T)] = fsm;
            return fsm;
        }

        public IFsm<T> GetFsm<T>() where T : class
        {
            FsmBase fsm;
            fsms.TryGetValue(typeof(T), out fsm);
            // Null when no machine for T has been created.
            return fsm as IFsm<T>;
        }
    }
}
