namespace GarmeVio.Core
{
    /// <summary>
    /// UI模块接口
    /// </summary>
    public interface IUIModule : IModule
    {
        void CloseUI(string uiName);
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
