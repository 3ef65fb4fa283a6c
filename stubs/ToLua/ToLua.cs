// Replacement of tolua (LuaInterface) handing on to KeraLua: moving values between the Lua stack and C#.
using System;
using KeraLua;

namespace LuaInterface
{
	public static class ToLua
	{
		/// <summary>
		/// Pushes a C# value: null as nil, bool, int/long as integers, float/double as numbers, string,
		/// LuaFunction/LuaTable as their Lua value, any other object as its userdata.
		/// </summary>
		public static void PushObject(IntPtr L, object obj)
		{
			Lua lua = Lua.FromIntPtr(L);
			switch (obj)
			{
				case null:
					lua.PushNil();
					break;
				case bool b:
					lua.PushBoolean(b);
					break;
				case int i:
					lua.PushInteger(i);
					break;
				case long l:
					lua.PushInteger(l);
					break;
				case float f:
					lua.PushNumber(f);
					break;
				case double d:
					lua.PushNumber(d);
					break;
				case string s:
					LuaState.PushString(lua, s);
					break;
				case LuaBaseRef r:
					r.Push(lua);
					break;
				default:
					LuaState.Get(L).PushUserData(lua, obj);
					break;
			}
		}

		public static void PushSealed<T>(IntPtr L, T obj)
		{
			PushObject(L, obj);
		}

		/// <summary>
		/// nil gives null; numbers give long (integers) or double; a Lua function or table gives a new
		/// LuaFunction or LuaTable holding it; a pushed object's userdata gives that object.
		/// </summary>
		public static object ToObject(IntPtr L, int stackPos)
		{
			Lua lua = Lua.FromIntPtr(L);
			stackPos = lua.AbsIndex(stackPos);
			switch (lua.Type(stackPos))
			{
				case LuaType.Boolean:
					return lua.ToBoolean(stackPos);
				case LuaType.Number:
					return lua.IsInteger(stackPos) ? (object)lua.ToInteger(stackPos) : lua.ToNumber(stackPos);
				case LuaType.String:
					return LuaState.ToString(lua, stackPos);
				case LuaType.Function:
				case LuaType.Table:
					LuaState state = LuaState.Get(L);
					bool isTable = lua.Type(stackPos) == LuaType.Table;
					IntPtr pointer = lua.ToPointer(stackPos);
					lua.PushCopy(stackPos);
					int reference = lua.Ref(LuaRegistry.Index);
					return isTable ? (object)new LuaTable(state, reference, pointer) : new LuaFunction(state, reference, pointer);
				case LuaType.UserData:
					object obj;
					LuaState.Get(L).TryGetObject(lua, stackPos, out obj);
					return obj;
				default:
					return null;
			}
		}

		public static T CheckObject<T>(IntPtr L, int stackPos)
		{
			return (T)CheckObject(L, stackPos, typeof(T));
		}

		/// <summary>The value as a t; nil or another type raises an argument error.</summary>
		public static object CheckObject(IntPtr L, int stackPos, Type t)
		{
			object obj = ToObject(L, stackPos);
			if (!t.IsInstanceOfType(obj))
			{
				throw ArgError(Lua.FromIntPtr(L), stackPos, t.ToString());
			}
			return obj;
		}

		/// <summary>A string (a number is converted); nil gives null.</summary>
		public static string CheckString(IntPtr L, int stackPos)
		{
			Lua lua = Lua.FromIntPtr(L);
			if (lua.IsNil(stackPos))
			{
				return null;
			}
			if (!lua.IsStringOrNumber(stackPos))
			{
				throw ArgError(lua, stackPos, "string");
			}
			return LuaState.ToString(lua, stackPos);
		}

		public static void CheckArgsCount(IntPtr L, int count)
		{
			int n = Lua.FromIntPtr(L).GetTop();
			if (n != count)
			{
				throw new LuaException(string.Format("takes {0} arguments, was given {1}", count, n));
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int op_ToString(IntPtr L)
		{
			object obj = ToObject(L, 1);
			LuaDLL.lua_pushstring(L, obj != null ? obj.ToString() : "null");
			return 1;
		}

		internal static LuaException ArgError(Lua lua, int stackPos, string expected)
		{
			return new LuaException(string.Format("argument {0}: {1} wanted, {2} given",
				stackPos, expected, lua.TypeName(lua.Type(stackPos))));
		}
	}
}
