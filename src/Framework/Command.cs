using System;

namespace Framework
{
    /// <summary>
    /// 命令基类：Start 保存上下文并调用 StartCommand，子类完成时调用 OnCompleted。
    /// </summary>
    public abstract class Command
    {
        protected object _context;

        public event Action<Command> completedEvent;

        public void Start(object context)
        {
            _context = context;
            StartCommand();
        }

        protected abstract void StartCommand();

        /// <summary>
        /// Raises completedEvent every time it is called; MacroCommand unsubscribes after the
        /// first, so a command reporting again later does not move the chain twice.
        /// </summary>
        protected void OnCompleted(Status status)
        {
            if (completedEvent != null)
            {
                completedEvent(this);
            }
        }
    }
}
