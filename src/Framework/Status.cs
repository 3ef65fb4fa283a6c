namespace Framework
{
    /// <summary>
    /// 命令完成的状态
    /// </summary>
    public enum Status
    {
        Success,
    }
}
