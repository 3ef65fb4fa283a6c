namespace Framework
{
    /// <summary>
    /// 应用事件
    /// </summary>
    public enum AppEvent
    {
        Escape,     // 返回键、Esc
    }
}
