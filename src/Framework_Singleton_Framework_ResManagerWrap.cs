/// <summary>
/// Binds Framework.Singleton&lt;Framework.ResManager&gt; into Lua as
/// Singleton_Framework_ResManager, with the same shape as the LuaResManager wrapper. The bound
/// members are New, Dispose, tostring and a get-only instance. Every callback wraps its work in
/// try/catch so that failures come back to Lua as errors.
/// </summary>
public class Framework_Singleton_Framework_ResManagerWrap
{
	public Framework_Singleton_Framework_ResManagerWrap()
	{
	}

	public static void Register(LuaInterface.LuaState L)
	{
		// The base type is plain object, so Lua inherits no members beyond the ones registered
		// before EndClass.
		L.BeginClass(typeof(Framework.Singleton<Framework.ResManager>), typeof(object), "Singleton_Framework_ResManager");

		L.RegFunction("Dispose", Dispose);
		L.RegFunction("New", _CreateFramework_Singleton_Framework_ResManager);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);

		// With no setter registered, Lua code cannot replace the singleton through this field.
		L.RegVar("instance", get_instance, null);

		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateFramework_Singleton_Framework_ResManager(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			// Calling New with even one argument gives an "invalid arguments" Lua error.
			if (count == 0)
			{
				Framework.Singleton<Framework.ResManager> obj = new Framework.Singleton<Framework.ResManager>();
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Framework.Singleton<Framework.ResManager>.New");
			}
		}
		catch (System.Exception e)
		{
			// Exceptions from the constructor or PushObject are converted into Lua errors here.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int Dispose(System.IntPtr L)
	{
		try
		{
			// This fails unless exactly one value, the receiver, is on the stack.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// self
			Framework.Singleton<Framework.ResManager> obj = (Framework.Singleton<Framework.ResManager>)LuaInterface.ToLua.CheckObject<Framework.Singleton<Framework.ResManager>>(L, 1);
			// Any exception thrown by Dispose goes through the catch below.
			obj.Dispose();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_instance(System.IntPtr L)
	{
		try
		{
			// This pushes whatever the static instance holds at the moment of the read.
			LuaInterface.ToLua.PushObject(L, Framework.Singleton<Framework.ResManager>.instance);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
