/// <summary>
/// Exposes the generic Framework.Singleton&lt;Core.GCManager&gt; to Lua under the plain name
/// Singleton_Core_GCManager. It binds a zero-argument New, a Dispose method, a tostring hook and a
/// read-only instance property. get_instance pushes the static instance, while New builds a
/// separate Singleton object. Dispose acts on whichever object Lua passes to it.
/// </summary>
public class Framework_Singleton_Core_GCManagerWrap
{
	public Framework_Singleton_Core_GCManagerWrap()
	{
	}

	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(Framework.Singleton<Core.GCManager>), typeof(object),"Singleton_Core_GCManager");
		L.RegFunction("Dispose", Dispose);
		L.RegFunction("New", _CreateFramework_Singleton_Core_GCManager);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// A null setter makes instance read-only from Lua.
		L.RegVar("instance", get_instance, null);
		L.EndClass();
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateFramework_Singleton_Core_GCManager(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);
			
			if (count == 0)
			{
				Framework.Singleton<Core.GCManager> obj = new Framework.Singleton<Core.GCManager>();
				LuaInterface.ToLua.PushObject(L,obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Framework.Singleton<Core.GCManager>.New");
			}
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Dispose(System.IntPtr L)
	{
		try
		{
			// Exactly one argument, the object itself, is accepted. CheckObject then raises an
			// error if that argument is not this singleton type.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			Framework.Singleton<Core.GCManager> obj = (Framework.Singleton<Core.GCManager>)LuaInterface.ToLua.CheckObject<Framework.Singleton<Core.GCManager>>(L, 1);
			obj.Dispose();
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
	
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_instance(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.PushObject(L,Framework.Singleton<Core.GCManager>.instance);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e);
		}
	}
}
