namespace Framework
{
    /// <summary>
    /// DateTimeUnit 滚轮的类型
    /// </summary>
    public enum ItemType
    {
        Year,
        Month,
        Day,
    }
}
