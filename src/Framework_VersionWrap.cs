/*
 * Exposes Framework.Version to Lua through the tolua runtime by registering a Lua class whose
 * functions and properties forward to the managed object. Register must run once per LuaState to
 * build the class table between BeginClass and EndClass. After that, each static callback reads
 * its arguments from the Lua stack, calls the matching Version member, pushes any result and
 * returns how many values it pushed. Managed exceptions are caught in every callback and turned
 * into Lua errors by toluaL_exception.
 */
using System;
using LuaInterface;

public class Framework_VersionWrap
{
	public static void Register(LuaState L)
	{
		// The class is declared with System.Object as its base, so Lua lookups that miss here fall
		// back to the members registered for System.Object.
		L.BeginClass(typeof(Framework.Version), typeof(System.Object));
		L.RegFunction("CompareVersion", CompareVersion);
		L.RegFunction("GetResVersion", GetResVersion);
		L.RegFunction("AddResVersion", AddResVersion);
		L.RegFunction("Decode", Decode);
		L.RegFunction("Encode", Encode);
		L.RegFunction("New", _CreateFramework_Version);
		// __tostring is the Lua metamethod used when tostring() is called on a wrapped Version.
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("version", get_version, set_version);
		L.RegVar("resUrl", get_resUrl, set_resUrl);
		L.RegVar("foreceVersion", get_foreceVersion, set_foreceVersion);
		L.RegVar("forceUpdate", get_forceUpdate, set_forceUpdate);
		L.RegVar("listResVersion", get_listResVersion, set_listResVersion);
		// A null setter makes resVersionCount read-only from Lua.
		L.RegVar("resVersionCount", get_resVersionCount, null);
		L.EndClass();
	}

	/// <summary>
	/// The attribute marks the static method so it can be handed to native Lua as a LuaCSFunction
	/// callback under ahead-of-time compilation.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateFramework_Version(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// Only a call with no arguments constructs an instance. Version.New(x) or any other
			// argument count raises a Lua error instead.
			if (count == 0)
			{
				Framework.Version obj = new Framework.Version();
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Framework.Version.New");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CompareVersion(IntPtr L)
	{
		try
		{
			// Exactly two strings are required. The call takes no self, so Lua calls it as
			// Version.CompareVersion(a, b), and the boolean result is pushed as-is.
			ToLua.CheckArgsCount(L, 2);
			string arg0 = ToLua.CheckString(L, 1);
			string arg1 = ToLua.CheckString(L, 2);
			bool o = Framework.Version.CompareVersion(arg0, arg1);
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetResVersion(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			// Slot 1 is the receiver, which is what a colon call such as v:GetResVersion(3) places
			// there.
			Framework.Version obj = (Framework.Version)ToLua.CheckObject<Framework.Version>(L, 1);
			// The Lua number is truncated by the int cast, so 2.7 becomes index 2 before it
			// reaches GetResVersion.
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			Framework.ResVersion o = obj.GetResVersion(arg0);
			ToLua.PushObject(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddResVersion(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Framework.Version obj = (Framework.Version)ToLua.CheckObject<Framework.Version>(L, 1);
			Framework.ResVersion arg0 = (Framework.ResVersion)ToLua.CheckObject<Framework.ResVersion>(L, 2);
			obj.AddResVersion(arg0);
			// Returning 0 tells Lua that nothing was pushed, so the Lua call yields no values.
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Decode(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Framework.Version obj = (Framework.Version)ToLua.CheckObject<Framework.Version>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			// Decode changes the receiver in place and returns nothing to Lua. Any exception it
			// throws reaches Lua as an error through the catch below.
			obj.Decode(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Encode(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			Framework.Version obj = (Framework.Version)ToLua.CheckObject<Framework.Version>(L, 1);
			string o = obj.Encode();
			LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_version(IntPtr L)
	{
		// obj is declared outside the try so the catch can pass it to toluaL_exception. If
		// ToObject yields null, the cast and member access throw, and the "attempt to index ... on
		// a nil value" message describes that case.
		object obj = null;

		try
		{
			// Property getters use ToObject without a type check because tolua calls them as
			// __index handlers, with the userdata already in slot 1.
			obj = ToLua.ToObject(L, 1);
			Framework.Version o = (Framework.Version)obj;
			string ret = o.version;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index version on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_resUrl(IntPtr L)
	{
		object obj = null;

		try
		{
			obj = ToLua.ToObject(L, 1);
			Framework.Version o = (Framework.Version)obj;
			string ret = o.resUrl;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index resUrl on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_foreceVersion(IntPtr L)
	{
		object obj = null;

		try
		{
			obj = ToLua.ToObject(L, 1);
			Framework.Version o = (Framework.Version)obj;
			string ret = o.foreceVersion;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index foreceVersion on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_forceUpdate(IntPtr L)
	{
		object obj = null;

		try
		{
			obj = ToLua.ToObject(L, 1);
			Framework.Version o = (Framework.Version)obj;
			bool ret = o.forceUpdate;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index forceUpdate on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_listResVersion(IntPtr L)
	{
		object obj = null;

		try
		{
			obj = ToLua.ToObject(L, 1);
			Framework.Version o = (Framework.Version)obj;
			System.Collections.Generic.List<Framework.ResVersion> ret = o.listResVersion;
			// The List reference is pushed as a Lua userdata, so element access from Lua goes
			// through whatever List wrapper is registered.
			ToLua.PushSealed(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index listResVersion on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_resVersionCount(IntPtr L)
	{
		object obj = null;

		try
		{
			obj = ToLua.ToObject(L, 1);
			Framework.Version o = (Framework.Version)obj;
			int ret = o.resVersionCount;
			// The count is pushed as a Lua integer.
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index resVersionCount on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_version(IntPtr L)
	{
		object obj = null;

		try
		{
			obj = ToLua.ToObject(L, 1);
			Framework.Version o = (Framework.Version)obj;
			// Setters take the new value from slot 2, the value side of an __newindex assignment
			// such as v.version = "1.0". A non-string value makes CheckString raise a Lua error.
			string arg0 = ToLua.CheckString(L, 2);
			o.version = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index version on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_resUrl(IntPtr L)
	{
		object obj = null;

		try
		{
			obj = ToLua.ToObject(L, 1);
			Framework.Version o = (Framework.Version)obj;
			string arg0 = ToLua.CheckString(L, 2);
			o.resUrl = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index resUrl on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_foreceVersion(IntPtr L)
	{
		object obj = null;

		try
		{
			obj = ToLua.ToObject(L, 1);
			Framework.Version o = (Framework.Version)obj;
			string arg0 = ToLua.CheckString(L, 2);
			o.foreceVersion = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index foreceVersion on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_forceUpdate(IntPtr L)
	{
		object obj = null;

		try
		{
			obj = ToLua.ToObject(L, 1);
			Framework.Version o = (Framework.Version)obj;
			// luaL_checkboolean rejects non-boolean values, so v.forceUpdate = 1 raises a Lua
			// error rather than being coerced.
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			o.forceUpdate = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index forceUpdate on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_listResVersion(IntPtr L)
	{
		object obj = null;

		try
		{
			obj = ToLua.ToObject(L, 1);
			Framework.Version o = (Framework.Version)obj;
			// CheckObject with an explicit type requires slot 2 to hold a List of ResVersion;
			// other userdata types raise a Lua error before the field is assigned.
			System.Collections.Generic.List<Framework.ResVersion> arg0 = (System.Collections.Generic.List<Framework.ResVersion>)ToLua.CheckObject(L, 2, typeof(System.Collections.Generic.List<Framework.ResVersion>));
			o.listResVersion = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index listResVersion on a nil value");
		}
	}
}
