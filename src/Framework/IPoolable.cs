namespace Framework
{
    /// <summary>
    /// 可放入 ObjectPool 的对象：取出时 Retain，放回时 Release
    /// </summary>
    public interface IPoolable
    {
        void Retain(params object[] args);
        void Release();
    }
}
