/*
 * Defines the lifecycle App drives on each module: Init as a coroutine reporting InitProgress,
 * then Start, Update every frame and Disable on teardown.
 */
using System;
using System.Collections;

namespace GarmeVio.Core
{
    /// <summary>
    /// 框架模块接口，由App创建并驱动
    /// </summary>
    public interface IModule
    {
        float InitProgress { get; }
        IEnumerator Init();
        void Start();
        void Update();
        void Disable();
    }

    /// <summary>
    /// 模块初始化顺序，标在模块的Init方法上，数值小的先初始化
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class PriorityAttribute : Attribute
    {
        private int priority;

        /// <summary>
        /// Lower numbers initialize first; App reads this only from a public parameterless Init.
        /// </summary>
        public PriorityAttribute(int priority)
        {
            this.priority = priority;
        }

        public int Priority
        {
            get { return priority; }
        }
    }
}
