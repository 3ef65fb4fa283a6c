// Replacement of tolua (LuaInterface) handing on to KeraLua: the Lua state, class binding and the C# object table.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;

namespace LuaInterface
{
	public delegate int LuaCSFunction(IntPtr L);

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type)
		{
		}
	}

	public class LuaException : Exception
	{
		public LuaException(string message, bool fromLua = false) : base(message)
		{
			FromLua = fromLua;
		}

		/// <summary>Raised by Lua code (carries its position and traceback), not by a C# check.</summary>
		internal bool FromLua { get; }
	}

	/// <summary>
	/// A Lua 5.4 state. C# functions never raise Lua errors themselves (a longjmp across managed frames
	/// hangs .NET): each one is called through a Lua wrapper, and a C# callback that fails returns
	/// the error mark and its message, which the wrapper raises with error().
	/// </summary>
	public class LuaState : IDisposable
	{
		// 错误标记：C# 回调出错时作为第一个返回值交给 Lua 包装函数
		internal static readonly IntPtr ErrorMark = (IntPtr)0x7A11E;

		private const string Bootstrap = @"
local ERR, gc, write, tostr = ...
local error, rawget, rawset, setmetatable, tostring, select = error, rawget, rawset, setmetatable, tostring, select
local function chk(...)
	local e, m, level = ...
	if e == ERR then error(m, level) end
	return ...
end
local function wrap(f) return function(...) return chk(f(...)) end end
gc, write, tostr = wrap(gc), wrap(write), wrap(tostr)
function print(...)
	local t = {...}
	for i = 1, select('#', ...) do t[i] = tostring(t[i]) end
	write(table.concat(t, '\t', 1, select('#', ...)))
end
local T, mods, cur = {}, {_G}
function T.module(name)
	local p = mods[#mods]
	if name then
		local m = rawget(p, name)
		if m == nil then m = {}; rawset(p, name, m) end
		p = m
	end
	mods[#mods + 1] = p
end
function T.endmodule() mods[#mods] = nil end
local function missing(k, s) return (s == false and 'cannot set ' or 'no member named ') .. tostring(k) end
function T.class(name, base)
	local cls, get, set = {}, {}, {}
	local mt = {__gc = gc, __tostring = tostr, __cls = cls, [ERR] = true}
	cur = {cls, get, set, mt}
	function mt.__index(o, k)
		local g = get[k]
		if g then return g(o) end
		local v = rawget(cls, k)
		if v == nil and base then return base.__index(o, k) end
		return v
	end
	function mt.__newindex(o, k, v)
		local s = set[k]
		if s then return s(o, v) end
		if s == nil and base then return base.__newindex(o, k, v) end
		error(missing(k, s), 2)
	end
	setmetatable(cls, {
		__index = function(t, k)
			local g = get[k]
			if g then return g(nil) end
			if base then return base.__cls[k] end
		end,
		__newindex = function(t, k, v)
			local s = set[k]
			if s then return s(nil, v) end
			if s == false then error(missing(k, s), 2) end
			rawset(t, k, v)
		end})
	rawset(mods[#mods], name, cls)
	return mt
end
function T.func(name, f)
	if name:sub(1, 2) == '__' then cur[4][name] = wrap(f) else rawset(cur[1], name, wrap(f)) end
end
function T.var(name, g, s)
	cur[2][name] = wrap(g)
	cur[3][name] = s and wrap(s) or false
end
function T.default() return {__gc = gc, __tostring = tostr, [ERR] = true} end
return T
";

		private static readonly Dictionary<IntPtr, LuaState> _states = new Dictionary<IntPtr, LuaState>();
		private static readonly List<LuaCSFunction> _functions = new List<LuaCSFunction>();
		private static readonly Dictionary<LuaCSFunction, int> _functionIds = new Dictionary<LuaCSFunction, int>();
		private static readonly KeraLua.LuaFunction _dispatch = Dispatch;
		internal static int ErrorLevel;

		private Lua _lua;
		private readonly int _tracebackRef;
		private readonly int _helperRef;
		private readonly int _userdataRef;
		private readonly int _defaultMetaRef;
		private readonly Dictionary<Type, int> _metaRefs = new Dictionary<Type, int>();
		private readonly Dictionary<object, int> _objectIds = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		private readonly Dictionary<int, object> _objects = new Dictionary<int, object>();
		private int _nextId = 1;

		public LuaState()
		{
			_lua = new Lua(true);
			_states[_lua.Handle] = this;
			_lua.GetGlobal("debug");
			_lua.GetField(-1, "traceback");
			_tracebackRef = _lua.Ref(LuaRegistry.Index);
			_lua.Pop(1);
			// 弱值表：id -> userdata，同一对象再次压栈时取回同一个 userdata
			_lua.NewTable();
			_lua.NewTable();
			_lua.PushString("v");
			_lua.SetField(-2, "__mode");
			_lua.SetMetaTable(-2);
			_userdataRef = _lua.Ref(LuaRegistry.Index);

			int top = _lua.GetTop();
			PushTraceback();
			_lua.LoadString(Bootstrap, "=tolua");
			_lua.PushLightUserData(ErrorMark);
			PushFunction(_lua, Collected);
			PushFunction(_lua, Write);
			PushFunction(_lua, ToLua.op_ToString);
			PCall(4, 1, top);
			_helperRef = _lua.Ref(LuaRegistry.Index);
			_lua.SetTop(top);
			CallHelper("default", 1);
			_defaultMetaRef = _lua.Ref(LuaRegistry.Index);
		}

		internal Lua L
		{
			get { return _lua; }
		}

		internal bool IsDisposed
		{
			get { return _lua == null; }
		}

		internal void PushTraceback()
		{
			_lua.RawGetInteger(LuaRegistry.Index, _tracebackRef);
		}

		internal static LuaState Get(IntPtr L)
		{
			LuaState state;
			_states.TryGetValue(Lua.FromIntPtr(L).MainThread.Handle, out state);
			return state;
		}

		public void SetPackagePath(string path)
		{
			_lua.GetGlobal("package");
			PushString(_lua, path);
			_lua.SetField(-2, "path");
			_lua.Pop(1);
		}

		public void DoString(string chunk)
		{
			int top = _lua.GetTop();
			PushTraceback();
			// Every chunk is named "chunk" in error messages here, whereas tolua's DoString takes
			// a chunk name from the caller.
			if (_lua.LoadString(chunk, "chunk") != LuaStatus.OK)
			{
				string msg = ToString(_lua, -1);
				_lua.SetTop(top);
				throw new LuaException(msg, true);
			}
			PCall(0, 0, top);
			_lua.SetTop(top);
		}

		public void Require(string name)
		{
			int top = _lua.GetTop();
			PushTraceback();
			_lua.GetGlobal("require");
			PushString(_lua, name);
			PCall(1, 0, top);
			_lua.SetTop(top);
		}

		/// <summary>The global function of that name, or null.</summary>
		public LuaFunction GetFunction(string name)
		{
			// A missing function returns null silently here, whereas tolua's GetFunction logs a
			// message by default.
			if (_lua.GetGlobal(name) != LuaType.Function)
			{
				_lua.Pop(1);
				return null;
			}
			return new LuaFunction(this, _lua.Ref(LuaRegistry.Index));
		}

		/// <summary>The global table of that name, or null.</summary>
		public LuaTable GetTable(string name)
		{
			if (_lua.GetGlobal(name) != LuaType.Table)
			{
				_lua.Pop(1);
				return null;
			}
			IntPtr pointer = _lua.ToPointer(-1);
			return new LuaTable(this, _lua.Ref(LuaRegistry.Index), pointer);
		}

		public void Collect()
		{
			_lua.GarbageCollector(LuaGC.Collect, 0);
		}

		public void Dispose()
		{
			if (_lua == null)
			{
				return;
			}
			IntPtr handle = _lua.Handle;
			_lua.Close();
			_lua = null;
			_states.Remove(handle);
			_objects.Clear();
			_objectIds.Clear();
		}

		public void BeginModule(string name)
		{
			CallHelper("module", 0, name);
		}

		public void EndModule()
		{
			CallHelper("endmodule", 0);
		}

		public void BeginClass(Type t, Type baseType, string name = null)
		{
			int top = _lua.GetTop();
			PushTraceback();
			PushHelper("class");
			PushString(_lua, name ?? t.Name);
			if (!PushMeta(baseType, false))
			{
				_lua.PushNil();
			}
			PCall(2, 1, top);
			_metaRefs[t] = _lua.Ref(LuaRegistry.Index);
			_lua.SetTop(top);
		}

		public void RegFunction(string name, LuaCSFunction func)
		{
			CallHelper("func", 0, name, func);
		}

		public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
		{
			CallHelper("var", 0, name, get, set);
		}

		/// <summary>
		/// Empty in this stub, because the class is complete once BeginClass returns; tolua's
		/// EndClass finishes the class left open on the Lua stack.
		/// </summary>
		public void EndClass()
		{
		}

		// ---- C# objects ----

		/// <summary>Pushes obj as a userdata: the same object always gives the same Lua value while it lives.</summary>
		internal void PushUserData(Lua lua, object obj)
		{
			lua.RawGetInteger(LuaRegistry.Index, _userdataRef);
			int id;
			if (_objectIds.TryGetValue(obj, out id))
			{
				if (lua.RawGetInteger(-1, id) == LuaType.UserData)
				{
					lua.Remove(-2);
					return;
				}
				lua.Pop(1);
			}
			// 旧 userdata 已被回收（其 __gc 可能尚未执行），换一个新 id
			id = _nextId++;
			Marshal.WriteInt32(lua.NewUserData(sizeof(int)), id);
			PushMeta(obj.GetType(), true, lua);
			lua.SetMetaTable(-2);
			lua.PushCopy(-1);
			lua.RawSetInteger(-3, id);
			lua.Remove(-2);
			_objectIds[obj] = id;
			_objects[id] = obj;
		}

		/// <summary>The C# object of a userdata made by PushUserData, or false when it is another value.</summary>
		internal bool TryGetObject(Lua lua, int index, out object obj)
		{
			obj = null;
			if (lua.Type(index) != LuaType.UserData || !lua.GetMetaTable(index))
			{
				return false;
			}
			lua.PushLightUserData(ErrorMark);
			bool ours = lua.RawGet(-2) == LuaType.Boolean;
			lua.Pop(2);
			if (ours)
			{
				_objects.TryGetValue(Marshal.ReadInt32(lua.ToUserData(index)), out obj);
			}
			return ours;
		}

		// The metatable of the nearest registered class of t (or the default one when asked).
		private bool PushMeta(Type t, bool orDefault, Lua lua = null)
		{
			lua = lua ?? _lua;
			for (Type k = t; k != null; k = k.BaseType)
			{
				int meta;
				if (_metaRefs.TryGetValue(k, out meta))
				{
					if (k != t)
					{
						_metaRefs[t] = meta;
					}
					lua.RawGetInteger(LuaRegistry.Index, meta);
					return true;
				}
			}
			if (orDefault)
			{
				lua.RawGetInteger(LuaRegistry.Index, _defaultMetaRef);
			}
			return orDefault;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		private static int Collected(IntPtr L)
		{
			LuaState state = Get(L);
			Lua lua = Lua.FromIntPtr(L);
			int id = Marshal.ReadInt32(lua.ToUserData(1));
			object obj;
			if (state != null && state._objects.TryGetValue(id, out obj))
			{
				state._objects.Remove(id);
				int current;
				if (state._objectIds.TryGetValue(obj, out current) && current == id)
				{
					state._objectIds.Remove(obj);
				}
			}
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		private static int Write(IntPtr L)
		{
			// print output goes to Console.Out here, whereas tolua sends it to Unity's log.
			Console.Out.WriteLine(ToString(Lua.FromIntPtr(L), 1));
			return 0;
		}

		// ---- calls ----

		// Every C# function reaches Lua as this closure with the function's id as upvalue.
		[MonoPInvokeCallback(typeof(KeraLua.LuaFunction))]
		private static int Dispatch(IntPtr L)
		{
			Lua lua = Lua.FromIntPtr(L);
			int n;
			try
			{
				n = _functions[(int)lua.ToInteger(Lua.UpValueIndex(1))](L);
			}
			catch (Exception e)
			{
				n = LuaDLL.toluaL_exception(L, e);
			}
			if (n >= 0)
			{
				return n;
			}
			// 出错：栈顶是错误信息，前面放错误标记、后面放 error 的层级，由 Lua 包装函数调用 error
			lua.PushLightUserData(ErrorMark);
			lua.Insert(-2);
			lua.PushInteger(ErrorLevel);
			return 3;
		}

		internal static void PushFunction(Lua lua, LuaCSFunction func)
		{
			int id;
			if (!_functionIds.TryGetValue(func, out id))
			{
				id = _functions.Count;
				_functions.Add(func);
				_functionIds[func] = id;
			}
			lua.PushInteger(id);
			lua.PushCClosure(_dispatch, 1);
		}

		private void PushHelper(string name)
		{
			_lua.RawGetInteger(LuaRegistry.Index, _helperRef);
			_lua.GetField(-1, name);
			_lua.Remove(-2);
		}

		// Calls helper name with strings and C# functions; leaves nresults values on the stack.
		private void CallHelper(string name, int nresults, params object[] args)
		{
			int top = _lua.GetTop();
			PushTraceback();
			PushHelper(name);
			foreach (object arg in args)
			{
				if (arg is LuaCSFunction)
				{
					PushFunction(_lua, (LuaCSFunction)arg);
				}
				else if (arg == null)
				{
					_lua.PushNil();
				}
				else
				{
					PushString(_lua, (string)arg);
				}
			}
			PCall(args.Length, nresults, top);
			_lua.Remove(top + 1);
		}

		// Calls the function below nargs arguments; the traceback handler sits at top + 1.
		internal void PCall(int nargs, int nresults, int top)
		{
			if (_lua.PCall(nargs, nresults, top + 1) != LuaStatus.OK)
			{
				string msg = ToString(_lua, -1) ?? "Lua error with a " + _lua.TypeName(-1) + " for its message";
				_lua.SetTop(top);
				throw new LuaException(msg, true);
			}
		}

		// Strings cross as UTF-8 whatever KeraLua's encoding.
		internal static void PushString(Lua lua, string s)
		{
			if (s == null)
			{
				lua.PushNil();
			}
			else
			{
				lua.PushBuffer(Encoding.UTF8.GetBytes(s));
			}
		}

		internal static string ToString(Lua lua, int index)
		{
			if (!lua.IsStringOrNumber(index))
			{
				return null;
			}
			return Encoding.UTF8.GetString(lua.ToBuffer(index, false));
		}
	}
}
