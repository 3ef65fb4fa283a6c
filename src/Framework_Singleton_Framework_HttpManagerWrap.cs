/// <summary>
/// Exposes Framework.Singleton&lt;Framework.HttpManager&gt; to Lua as
/// Singleton_Framework_HttpManager, with a zero-argument New, Dispose, tostring and a read-only
/// instance property. get_instance pushes the static instance, while New constructs another
/// Singleton object that is separate from it. Dispose applies to the single object Lua passes in,
/// after its type is checked.
/// </summary>
public class Framework_Singleton_Framework_HttpManagerWrap
{
	public Framework_Singleton_Framework_HttpManagerWrap()
	{
	}

	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(Framework.Singleton<Framework.HttpManager>), typeof(object),"Singleton_Framework_HttpManager");
		L.RegFunction("Dispose", Dispose);
		L.RegFunction("New", _CreateFramework_Singleton_Framework_HttpManager);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// Passing null for the setter leaves instance readable but not writable from Lua.
		L.RegVar("instance", get_instance, null);
		L.EndClass();
	}
	
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateFramework_Singleton_Framework_HttpManager(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);
			
			if (count == 0)
			{
				Framework.Singleton<Framework.HttpManager> obj = new Framework.Singleton<Framework.HttpManager>();
				LuaInterface.ToLua.PushObject(L,obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Framework.Singleton<Framework.HttpManager>.New");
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
			// Exactly one argument is required, and CheckObject raises an error unless it is this
			// singleton type.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			Framework.Singleton<Framework.HttpManager> obj = (Framework.Singleton<Framework.HttpManager>)LuaInterface.ToLua.CheckObject<Framework.Singleton<Framework.HttpManager>>(L, 1);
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
			// The static instance is pushed as is, and no stack argument is read.
			LuaInterface.ToLua.PushObject(L,Framework.Singleton<Framework.HttpManager>.instance);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L,e);
		}
	}
}
