/// <summary>
/// Exposes Framework.ScreenUtil to Lua, registering a zero-argument New, a tostring hook and five
/// float members as getter/setter pairs. The pairs read and write static members of ScreenUtil, so
/// the getters read nothing from the stack and just push the current value. The setters read only
/// slot 2 for the new value, and the value they store is seen by every Lua-side access, whichever
/// object it goes through. Getters return 1 and setters return 0. Any exception goes to
/// toluaL_exception without an object, because there is no instance to report as nil.
/// </summary>
public class Framework_ScreenUtilWrap
{
	public Framework_ScreenUtilWrap()
	{
	}

	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(Framework.ScreenUtil), typeof(object));
		L.RegFunction("New", _CreateFramework_ScreenUtil);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// These five names are registered with RegVar even though the members are static, so Lua
		// reaches them with the same field syntax as instance data.
		L.RegVar("PreferWidth", get_PreferWidth, set_PreferWidth);
		L.RegVar("PreferHeight", get_PreferHeight, set_PreferHeight);
		L.RegVar("Width", get_Width, set_Width);
		L.RegVar("Height", get_Height, set_Height);
		L.RegVar("PreferAspect", get_PreferAspect, set_PreferAspect);
		L.EndClass();
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateFramework_ScreenUtil(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);
			
			// Any argument count other than zero raises the ctor error instead of building an
			// instance.
			if (count == 0)
			{
				Framework.ScreenUtil obj = new Framework.ScreenUtil();
				LuaInterface.ToLua.PushObject(L,obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Framework.ScreenUtil.New");
			}
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
	
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_PreferWidth(System.IntPtr L)
	{
		try
		{
			// No stack slot is read. The static float is pushed as a Lua number, which widens it
			// to double.
			float ret=Framework.ScreenUtil.PreferWidth;
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e);
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_PreferHeight(System.IntPtr L)
	{
		try
		{
			float ret=Framework.ScreenUtil.PreferHeight;
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e);
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_Width(System.IntPtr L)
	{
		try
		{
			float ret=Framework.ScreenUtil.Width;
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e);
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_Height(System.IntPtr L)
	{
		try
		{
			float ret=Framework.ScreenUtil.Height;
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e);
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_PreferAspect(System.IntPtr L)
	{
		try
		{
			float ret=Framework.ScreenUtil.PreferAspect;
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e);
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_PreferWidth(System.IntPtr L)
	{
		try
		{
			// luaL_checknumber returns a double that is narrowed to float here. For example, 0.1
			// reads back as about 0.100000001. A non-number in slot 2 raises a Lua error.
			float arg0=(float)LuaInterface.LuaDLL.luaL_checknumber(L,2);
			Framework.ScreenUtil.PreferWidth=arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e);
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_PreferHeight(System.IntPtr L)
	{
		try
		{
			float arg0=(float)LuaInterface.LuaDLL.luaL_checknumber(L,2);
			Framework.ScreenUtil.PreferHeight=arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e);
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_Width(System.IntPtr L)
	{
		try
		{
			float arg0=(float)LuaInterface.LuaDLL.luaL_checknumber(L,2);
			Framework.ScreenUtil.Width=arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e);
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_Height(System.IntPtr L)
	{
		try
		{
			float arg0=(float)LuaInterface.LuaDLL.luaL_checknumber(L,2);
			Framework.ScreenUtil.Height=arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e);
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_PreferAspect(System.IntPtr L)
	{
		try
		{
			// PreferAspect is stored exactly as given, and this setter does not check it against
			// PreferWidth or PreferHeight.
			float arg0=(float)LuaInterface.LuaDLL.luaL_checknumber(L,2);
			Framework.ScreenUtil.PreferAspect=arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e);
		}
	}
}
