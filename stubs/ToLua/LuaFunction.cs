// Replacement of tolua (LuaInterface) handing on to KeraLua: C# handles of Lua functions and tables.
using System;
using KeraLua;

namespace LuaInterface
{
	/// <summary>
	/// Holds a Lua value through a registry reference. Two handles are equal when they hold the same
	/// Lua value (its address, fixed while referenced).
	/// </summary>
	public abstract class LuaBaseRef : IDisposable
	{
		protected readonly LuaState _state;
		private int _reference;
		private readonly IntPtr _pointer;

		protected LuaBaseRef(LuaState state, int reference, IntPtr pointer)
		{
			_state = state;
			_reference = reference;
			_pointer = pointer;
		}

		internal void Push(Lua lua)
		{
			if (_reference == 0 || _state.IsDisposed)
			{
				throw new LuaException("the Lua value has been disposed");
			}
			lua.RawGetInteger(LuaRegistry.Index, _reference);
		}

		public virtual void Dispose()
		{
			if (_reference != 0 && !_state.IsDisposed)
			{
				_state.L.Unref(LuaRegistry.Index, _reference);
			}
			_reference = 0;
		}

		public override bool Equals(object obj)
		{
			LuaBaseRef other = obj as LuaBaseRef;
			return other != null && other._state == _state && other._pointer == _pointer;
		}

		public override int GetHashCode()
		{
			return _pointer.GetHashCode();
		}
	}

	public class LuaFunction : LuaBaseRef
	{
		internal LuaFunction(LuaState state, int reference) : this(state, reference, Pointer(state, reference))
		{
		}

		internal LuaFunction(LuaState state, int reference, IntPtr pointer) : base(state, reference, pointer)
		{
		}

		/// <summary>Calls the function with the values pushed as by ToLua.PushObject; a Lua error throws LuaException.</summary>
		public void Call(params object[] args)
		{
			Lua lua = _state.L;
			if (lua == null)
			{
				throw new LuaException("the Lua state has been disposed");
			}
			int top = lua.GetTop();
			_state.PushTraceback();
			Push(lua);
			foreach (object arg in args ?? new object[1])
			{
				ToLua.PushObject(lua.Handle, arg);
			}
			_state.PCall(args == null ? 1 : args.Length, 0, top);
			lua.SetTop(top);
		}

		private static IntPtr Pointer(LuaState state, int reference)
		{
			state.L.RawGetInteger(LuaRegistry.Index, reference);
			IntPtr pointer = state.L.ToPointer(-1);
			state.L.Pop(1);
			return pointer;
		}
	}

	public class LuaTable : LuaBaseRef
	{
		internal LuaTable(LuaState state, int reference, IntPtr pointer) : base(state, reference, pointer)
		{
		}
	}
}
