/*
 * Runs its child commands one after another: each child's completedEvent starts the next, and
 * after the last one the group completes with Success. The children's own statuses are not
 * checked. A parallel group is stored as one child, which starts all its members and completes
 * once each has reported. Every child is started with the group's _context, and a command added
 * during a run is picked up if its index has not been reached yet.
 */
using System.Collections.Generic;

namespace Framework
{
    /// <summary>
    /// 顺序执行的命令组：每个命令完成后开始下一个，最后一个完成后发出 completedEvent。
    /// 并行组中的命令同时开始，全部完成后才算完成。
    /// </summary>
    public class MacroCommand : Command
    {
        private readonly List<Command> _listCommand = new List<Command>();
        private int _index;

        public void AddComand(Command command)
        {
            _listCommand.Add(command);
        }

        public void AddParallelCommands(params Command[] commands)
        {
            _listCommand.Add(new ParallelCommand(commands));
        }

        protected override void StartCommand()
        {
            // Starting at -1 lets the increment in StartNextCommand land on 0; an empty list
            // completes at once.
            _index = -1;
            StartNextCommand();
        }

        private void StartNextCommand()
        {
            ++_index;
            if (_index >= _listCommand.Count)
            {
                OnCompleted(Status.Success);
                return;
            }

            var command = _listCommand[_index];
            // Subscribing before Start catches a child that completes synchronously inside its own
            // Start.
            command.completedEvent += OnCommandCompleted;
            command.Start(_context);
        }

        private void OnCommandCompleted(Command command)
        {
            // 只响应一次完成
            command.completedEvent -= OnCommandCompleted;
            StartNextCommand();
        }

        /// <summary>
        /// 并行命令组
        /// </summary>
        private class ParallelCommand : Command
        {
            private readonly Command[] _commands;
            private int _remainCount;

            public ParallelCommand(Command[] commands)
            {
                _commands = commands;
            }

            protected override void StartCommand()
            {
                // The count is set before any child starts, so children that finish inside Start
                // are still counted; an empty group completes immediately.
                _remainCount = _commands.Length;
                if (_remainCount == 0)
                {
                    OnCompleted(Status.Success);
                    return;
                }

                // Every handler is attached before any child starts, so a child that completes
                // during Start cannot be missed.
                for (int i = 0; i < _commands.Length; i++)
                {
                    _commands[i].completedEvent += OnCommandCompleted;
                }

                for (int i = 0; i < _commands.Length; i++)
                {
                    _commands[i].Start(_context);
                }
            }

            private void OnCommandCompleted(Command command)
            {
                command.completedEvent -= OnCommandCompleted;
                --_remainCount;
                // For example, with three children the count goes 3, 2, 1, 0, and only the last
                // completion finishes the group.
                if (_remainCount <= 0)
                {
                    OnCompleted(Status.Success);
                }
            }
        }
    }
}
