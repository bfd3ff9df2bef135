using System;

namespace GarmeVio.Core
{
    /// <summary>
    /// UI模块接口
    /// </summary>
    public interface IUIModule : IModule
    {
        void OpenUIAsync<T>(string paramJson, Action<UIWindowBase> callback = null) where T : UIWindowBase;
        void OpenUIAsync(string uiName, string paramJson = null, Action<UIWindowBase> callback = null);
        void CloseUI<T>() where T : UIWindowBase;
        void CloseUI(string uiName);
        void CloseAllUI();
        UIWindowBase GetUI<T>() where T : UIWindowBase;
        UIWindowBase GetUI(string uiName);
    }

    /// <summary>
    /// UI展示类型，决定界面所在层级
    /// </summary>
    public enum UIType
    {
        Fixed,
        Normal,
        Pop,
        Top
    }

    /// <summary>
    /// UI弹出方式
    /// </summary>
    public enum UIMode
    {
        DoNothing,
        HideOther,
        CloseOther
    }
}
