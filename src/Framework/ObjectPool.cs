/*
 * Hands out items, reusing freed ones from a stack before creating new ones with new T(). Retain
 * is called with the caller's args on every hand-out and Release on every return. The number of
 * items out is counted to cap it at maxCount, but the stack of freed items has no limit.
 */
using System.Collections.Generic;

namespace Framework
{
    /// <summary>
    /// 对象池：放回的对象被再次取出使用，同时取出的数量最多 max 个。
    /// </summary>
    public class ObjectPool<T> where T : IPoolable, new()
    {
        private readonly int _maxCount;
        private readonly Stack<T> _freeItems = new Stack<T>();
        private int _retainCount;

        public ObjectPool(int maxCount)
        {
            _maxCount = maxCount;
        }

        public bool IsUpToMax()
        {
            return _retainCount >= _maxCount;
        }

        /// <summary>
        /// Gives default(T) once max items are out; callers check IsUpToMax first.
        /// </summary>
        public T Retain(params object[] args)
        {
            // A maxCount of 0 or less makes every call return default(T).
            if (IsUpToMax())
            {
                return default(T);
            }

            T item = _freeItems.Count > 0 ? _freeItems.Pop() : new T();
            item.Retain(args);
            // The count covers only items currently handed out, so a released item frees its slot
            // again.
            ++_retainCount;
            return item;
        }

        public void Release(T item)
        {
            item.Release();
            --_retainCount;
            _freeItems.Push(item);
        }
    }
}
