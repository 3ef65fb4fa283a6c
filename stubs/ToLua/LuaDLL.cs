// Replacement of tolua (LuaInterface) handing on to KeraLua: the stack calls of the bound C# functions.
using System;
using KeraLua;

namespace LuaInterface
{
	/// <summary>
	/// Checks throw LuaException (the caller's catch turns it into a Lua error); luaL_throw and
	/// toluaL_exception push the message and return -1, which the dispatcher hands to the Lua wrapper.
	/// </summary>
	public static class LuaDLL
	{
		public static int lua_gettop(IntPtr L)
		{
			return Lua.FromIntPtr(L).GetTop();
		}

		public static double luaL_checknumber(IntPtr L, int stackPos)
		{
			Lua lua = Lua.FromIntPtr(L);
			if (!lua.IsNumber(stackPos))
			{
				throw ToLua.ArgError(lua, stackPos, "number");
			}
			return lua.ToNumber(stackPos);
		}

		public static bool luaL_checkboolean(IntPtr L, int stackPos)
		{
			Lua lua = Lua.FromIntPtr(L);
			if (lua.Type(stackPos) != LuaType.Boolean)
			{
				throw ToLua.ArgError(lua, stackPos, "boolean");
			}
			return lua.ToBoolean(stackPos);
		}

		public static long tolua_checkint64(IntPtr L, int stackPos)
		{
			Lua lua = Lua.FromIntPtr(L);
			long? value = lua.ToIntegerX(stackPos);
			if (value == null)
			{
				throw ToLua.ArgError(lua, stackPos, "int64");
			}
			return value.Value;
		}

		public static void lua_pushstring(IntPtr L, string str)
		{
			LuaState.PushString(Lua.FromIntPtr(L), str);
		}

		public static void lua_pushnumber(IntPtr L, double number)
		{
			Lua.FromIntPtr(L).PushNumber(number);
		}

		public static void lua_pushinteger(IntPtr L, long n)
		{
			Lua.FromIntPtr(L).PushInteger(n);
		}

		public static void tolua_pushint64(IntPtr L, long n)
		{
			Lua.FromIntPtr(L).PushInteger(n);
		}

		public static void lua_pushboolean(IntPtr L, bool value)
		{
			Lua.FromIntPtr(L).PushBoolean(value);
		}

		public static int luaL_throw(IntPtr L, string message)
		{
			LuaState.PushString(Lua.FromIntPtr(L), message);
			LuaState.ErrorLevel = 2;
			return -1;
		}

		public static int toluaL_exception(IntPtr L, Exception e)
		{
			return toluaL_exception(L, e, e, null);
		}

		/// <summary>
		/// With no object (nil or gone) the given nil-index message is raised instead of the exception's.
		/// A Lua error that came back through C# keeps its position and loses its traceback.
		/// </summary>
		public static int toluaL_exception(IntPtr L, Exception e, object obj, string error)
		{
			string message = obj == null && error != null ? error : e.Message;
			LuaException le = e as LuaException;
			bool fromLua = le != null && le.FromLua && message == e.Message;
			int traceback = message.IndexOf("\nstack traceback:");
			luaL_throw(L, fromLua && traceback >= 0 ? message.Substring(0, traceback) : message);
			LuaState.ErrorLevel = fromLua ? 0 : 2;
			return -1;
		}
	}
}
