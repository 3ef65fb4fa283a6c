/*
 * Wraps a callback with fixed arguments. Each Invoke passes the callback a new array of those
 * arguments, followed by the optional extra one, and Equals matches a listener by its callback
 * delegate.
 */
using System;
using System.Collections.Generic;

namespace Framework
{
    public class UIClickListener
    {
        private Action<object[]> _callback;
        private object[] _args;
        private readonly List<object> _listArg = new List<object>(20);

        public UIClickListener(Action<object[]> callback, object[] args)
        {
            _callback = callback;
            _args = args;
        }

        public void Invoke()
        {
            PushArgs();
            _callback(_listArg.ToArray());
        }

        public void Invoke<T1>(T1 arg)
        {
            PushArgs();
            // Example: args {1, "a"} and arg true give {1, "a", true}.
            _listArg.Add(arg);
            _callback(_listArg.ToArray());
        }

        private void PushArgs()
        {
            _listArg.Clear();
            if (_args != null)
            {
                _listArg.AddRange(_args);
            }
        }

        public bool Equals(Action<object[]> callback)
        {
            return _callback == callback;
        }
    }
}
