/// <summary>
/// Exposes Framework.Singleton&lt;Core.StatManager&gt; to Lua as Singleton_Core_StatManager,
/// because a generic type name cannot be used directly as a Lua name. Lua gets a zero-argument New,
/// Dispose, tostring and a read-only instance property. The instance getter pushes the static
/// instance, whereas New creates a distinct Singleton object. Dispose acts only on the object
/// passed as its single argument.
/// </summary>
public class Framework_Singleton_Core_StatManagerWrap
{
	public Framework_Singleton_Core_StatManagerWrap()
	{
	}

	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(Framework.Singleton<Core.StatManager>), typeof(object),"Singleton_Core_StatManager");
		L.RegFunction("Dispose", Dispose);
		L.RegFunction("New", _CreateFramework_Singleton_Core_StatManager);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// No setter is registered, so Lua can read instance but cannot replace it.
		L.RegVar("instance", get_instance, null);
		L.EndClass();
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateFramework_Singleton_Core_StatManager(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);
			
			if (count == 0)
			{
				Framework.Singleton<Core.StatManager> obj = new Framework.Singleton<Core.StatManager>();
				LuaInterface.ToLua.PushObject(L,obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Framework.Singleton<Core.StatManager>.New");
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
			// The call must have exactly one argument. It must be the StatManager singleton
			// object, which CheckObject verifies before Dispose runs.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			Framework.Singleton<Core.StatManager> obj = (Framework.Singleton<Core.StatManager>)LuaInterface.ToLua.CheckObject<Framework.Singleton<Core.StatManager>>(L, 1);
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
			LuaInterface.ToLua.PushObject(L,Framework.Singleton<Core.StatManager>.instance);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e);
		}
	}
}
