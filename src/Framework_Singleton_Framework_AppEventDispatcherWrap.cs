/// <summary>
/// Exposes Framework.Singleton&lt;Framework.AppEventDispatcher&gt; to Lua under the explicit name
/// Singleton_Framework_AppEventDispatcher. The registration adds a zero-argument New, Dispose,
/// tostring and a read-only instance property. get_instance pushes the static instance without
/// touching the stack. New returns a different, freshly built Singleton object, and Dispose
/// operates on the object supplied in slot 1. Errors from every callback go to toluaL_exception.
/// </summary>
public class Framework_Singleton_Framework_AppEventDispatcherWrap
{
	public Framework_Singleton_Framework_AppEventDispatcherWrap()
	{
	}

	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(Framework.Singleton<Framework.AppEventDispatcher>), typeof(object),"Singleton_Framework_AppEventDispatcher");
		L.RegFunction("Dispose", Dispose);
		L.RegFunction("New", _CreateFramework_Singleton_Framework_AppEventDispatcher);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// instance has a getter but a null setter, so assignment from Lua is not possible.
		L.RegVar("instance", get_instance, null);
		L.EndClass();
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateFramework_Singleton_Framework_AppEventDispatcher(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);
			
			if (count == 0)
			{
				Framework.Singleton<Framework.AppEventDispatcher> obj = new Framework.Singleton<Framework.AppEventDispatcher>();
				LuaInterface.ToLua.PushObject(L,obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Framework.Singleton<Framework.AppEventDispatcher>.New");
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
			// Dispose takes exactly one argument, and CheckObject rejects any value that is not
			// this singleton type.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			Framework.Singleton<Framework.AppEventDispatcher> obj = (Framework.Singleton<Framework.AppEventDispatcher>)LuaInterface.ToLua.CheckObject<Framework.Singleton<Framework.AppEventDispatcher>>(L, 1);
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
			LuaInterface.ToLua.PushObject(L,Framework.Singleton<Framework.AppEventDispatcher>.instance);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e);
		}
	}
}
