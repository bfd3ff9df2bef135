/*
 * Keeps interface-to-implementation pairs in the order they are bound; App.Create walks this list
 * to build modules, and that order also sets their start, update and fallback init order.
 */
using System;
using System.Collections.Generic;

namespace GarmeVio.Core
{
    /// <summary>
    /// 模块绑定表：接口类型到实现类型，按绑定顺序保存
    /// </summary>
    public class BindData
    {
        private List<KeyValuePair<Type, Type>> binds = new List<KeyValuePair<Type, Type>>();

        public List<KeyValuePair<Type, Type>> Binds
        {
            get { return binds; }
        }

        public void Bind<TInterface, TModule>() where TInterface : IModule where TModule : TInterface, new()
        {
            binds.Add(new KeyValuePair<Type, Type>(typeof(TInterface), typeof(TModule)));
        }
    }
}
