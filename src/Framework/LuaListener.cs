using System.Collections.Generic;
using LuaInterface;

namespace Framework
{
	/// <summary>
	/// A Lua callback with its object and fixed arguments: Invoke calls fn(table, args..., arg).
	/// </summary>
	public class LuaListener
	{
		private LuaFunction _callback;
		private LuaTable _callObject;
		private object[] _args;
		private readonly List<object> _listArg = new List<object>();

		public LuaListener(LuaFunction callback, LuaTable callObject, object[] args = null)
		{
			_callback = callback;
			_callObject = callObject;
			_args = args;
		}

		public void Invoke()
		{
			PushArgs();
			Call();
		}

		public void Invoke(object arg)
		{
			PushArgs();
			_listArg.Add(arg);
			Call();
		}

		/// <summary>
		/// Same Lua function and same Lua table (both null counts as the same).
		/// </summary>
		public bool Equals(LuaFunction callback, LuaTable callObject)
		{
			return object.Equals(_callback, callback) && object.Equals(_callObject, callObject);
		}

		public void Dispose()
		{
			if (_callback != null)
			{
				_callback.Dispose();
				_callback = null;
			}
			if (_callObject != null)
			{
				_callObject.Dispose();
				_callObject = null;
			}
			_args = null;
		}

		private void PushArgs()
		{
			_listArg.Clear();
			_listArg.Add(_callObject);
			if (_args != null)
			{
				_listArg.AddRange(_args);
			}
		}

		private void Call()
		{
			if (_callback != null)
			{
				_callback.Call(_listArg.ToArray());
			}
		}
	}
}
