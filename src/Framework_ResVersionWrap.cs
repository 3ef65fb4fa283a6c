/// <summary>
/// Exposes Framework.ResVersion to Lua through tolua: Register opens a class entry, binds a
/// zero-argument constructor, a tostring hook and five fields as getter/setter pairs, then closes
/// the entry. Each callback receives the raw Lua state and reads its arguments from fixed stack
/// slots: slot 1 is the object and slot 2 is a value being assigned. Getters and New return 1
/// because they push one result, and setters return 0. Every callback catches any managed exception
/// and passes it to toluaL_exception, which reports it to Lua instead of letting it escape across
/// the native boundary.
/// </summary>
public class Framework_ResVersionWrap
{
	public Framework_ResVersionWrap()
	{
	}

	public static void Register(LuaInterface.LuaState L)
	{
		// Every RegFunction and RegVar call must come between BeginClass and EndClass, because
		// they attach to the entry that BeginClass opened. The base type given here is object.
		L.BeginClass(typeof(Framework.ResVersion), typeof(object));
		L.RegFunction("New", _CreateFramework_ResVersion);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// Each field gets a getter and setter pair, so Lua reads and writes the C# field directly.
		// The string names are the keys Lua code uses, so renaming one here breaks existing
		// scripts.
		L.RegVar("version", get_version, set_version);
		L.RegVar("url", get_url, set_url);
		L.RegVar("md5", get_md5, set_md5);
		L.RegVar("size", get_size, set_size);
		L.RegVar("forceUpdate", get_forceUpdate, set_forceUpdate);
		L.EndClass();
	}
	
	/// <summary>
	/// The attribute marks the static method as a native callback, so it can be handed to native
	/// code as a function pointer on ahead-of-time platforms.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateFramework_ResVersion(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);
			
			// Only a call with no arguments builds an instance. For example, ResVersion.New()
			// pushes one new object, while New(x) with one argument raises the ctor error.
			if (count == 0)
			{
				Framework.ResVersion obj = new Framework.ResVersion();
				LuaInterface.ToLua.PushObject(L,obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Framework.ResVersion.New");
			}
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
	
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_version(System.IntPtr L)
	{
		// o is declared outside the try so the catch can pass whatever slot 1 held, possibly null,
		// to the error reporter along with the nil-index message.
		object o=null;
		
		try
		{
			o=LuaInterface.ToLua.ToObject(L,1);
			// If slot 1 was nil, o is null and the field read below throws, which lands in the
			// catch. A value of another type fails this cast and also lands there.
			Framework.ResVersion obj = (Framework.ResVersion)o;
			string ret=obj.version;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e,o,"attempt to index version on a nil value");
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_url(System.IntPtr L)
	{
		object o=null;
		
		try
		{
			o=LuaInterface.ToLua.ToObject(L,1);
			Framework.ResVersion obj = (Framework.ResVersion)o;
			string ret=obj.url;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e,o,"attempt to index url on a nil value");
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_md5(System.IntPtr L)
	{
		object o=null;
		
		try
		{
			o=LuaInterface.ToLua.ToObject(L,1);
			Framework.ResVersion obj = (Framework.ResVersion)o;
			string ret=obj.md5;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e,o,"attempt to index md5 on a nil value");
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_size(System.IntPtr L)
	{
		object o=null;
		
		try
		{
			o=LuaInterface.ToLua.ToObject(L,1);
			Framework.ResVersion obj = (Framework.ResVersion)o;
			long ret=obj.size;
			// size is a long, so it is pushed with the int64 call rather than lua_pushnumber.
			// set_size reads it back with the matching int64 check.
			LuaInterface.LuaDLL.tolua_pushint64(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e,o,"attempt to index size on a nil value");
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_forceUpdate(System.IntPtr L)
	{
		object o=null;
		
		try
		{
			o=LuaInterface.ToLua.ToObject(L,1);
			Framework.ResVersion obj = (Framework.ResVersion)o;
			bool ret=obj.forceUpdate;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e,o,"attempt to index forceUpdate on a nil value");
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_version(System.IntPtr L)
	{
		object o=null;
		
		try
		{
			o=LuaInterface.ToLua.ToObject(L,1);
			Framework.ResVersion obj = (Framework.ResVersion)o;
			// Slot 2 holds the assigned value, and CheckString raises a Lua error if it is not a
			// string. The setter returns 0 because it pushes nothing.
			string arg0=LuaInterface.ToLua.CheckString(L,2);
			obj.version=arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e,o,"attempt to index version on a nil value");
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_url(System.IntPtr L)
	{
		object o=null;
		
		try
		{
			o=LuaInterface.ToLua.ToObject(L,1);
			Framework.ResVersion obj = (Framework.ResVersion)o;
			string arg0=LuaInterface.ToLua.CheckString(L,2);
			obj.url=arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e,o,"attempt to index url on a nil value");
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_md5(System.IntPtr L)
	{
		object o=null;
		
		try
		{
			o=LuaInterface.ToLua.ToObject(L,1);
			Framework.ResVersion obj = (Framework.ResVersion)o;
			string arg0=LuaInterface.ToLua.CheckString(L,2);
			obj.md5=arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e,o,"attempt to index md5 on a nil value");
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_size(System.IntPtr L)
	{
		object o=null;
		
		try
		{
			o=LuaInterface.ToLua.ToObject(L,1);
			Framework.ResVersion obj = (Framework.ResVersion)o;
			// The int64 check keeps the assigned value a long on the way in, matching the int64
			// push in get_size.
			long arg0=LuaInterface.LuaDLL.tolua_checkint64(L,2);
			obj.size=arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e,o,"attempt to index size on a nil value");
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_forceUpdate(System.IntPtr L)
	{
		object o=null;
		
		try
		{
			o=LuaInterface.ToLua.ToObject(L,1);
			Framework.ResVersion obj = (Framework.ResVersion)o;
			// luaL_checkboolean requires a boolean in slot 2 and raises a Lua error for any other
			// type.
			bool arg0=LuaInterface.LuaDLL.luaL_checkboolean(L,2);
			obj.forceUpdate=arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e,o,"attempt to index forceUpdate on a nil value");
		}
	}
}
