/// <summary>
/// Makes the static position helpers of Framework.TransformUtil callable from Lua, together with a
/// no-argument constructor. Each helper callback first checks the exact argument count. It then
/// reads a Transform from stack slot 1 and floats from the following slots, and forwards them in
/// order to the TransformUtil method of the same name. It returns 0 because nothing is pushed back.
/// A bad count, a wrong type or an exception inside TransformUtil all reach Lua as errors through
/// the catch blocks.
/// </summary>
public class Framework_TransformUtilWrap
{
	public Framework_TransformUtilWrap()
	{
	}

	public static void Register(LuaInterface.LuaState L)
	{
		// No Lua name is given here, unlike the singleton wrappers, which pass an explicit one.
		L.BeginClass(typeof(Framework.TransformUtil), typeof(object), null);

		L.RegFunction("SetPositioin", SetPositioin);
		L.RegFunction("SetPositionXY", SetPositionXY);
		L.RegFunction("SetPositionZ", SetPositionZ);
		L.RegFunction("SetLocalPositioin", SetLocalPositioin);
		L.RegFunction("SetLocalPositionXY", SetLocalPositionXY);
		L.RegFunction("SetLocalPositionZ", SetLocalPositionZ);
		L.RegFunction("ReorderPositionZByY", ReorderPositionZByY);
		L.RegFunction("New", _CreateFramework_TransformUtil);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);

		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateFramework_TransformUtil(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			// Only a bare New() is accepted, and any argument leads to the luaL_throw branch.
			if (count == 0)
			{
				Framework.TransformUtil obj = new Framework.TransformUtil();
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Framework.TransformUtil.New");
			}
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int SetPositioin(System.IntPtr L)
	{
		try
		{
			// The expected call is TransformUtil.SetPositioin(transform, a, b, c) with dot syntax,
			// since no self is read. A call with 3 or 5 arguments fails before any slot is read.
			LuaInterface.ToLua.CheckArgsCount(L, 4);
			// If slot 1 is not a Transform, the error is raised here and the float reads below
			// never run.
			UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaInterface.ToLua.CheckObject<UnityEngine.Transform>(L, 1);
			// Lua numbers arrive as double and are narrowed to float, so very large or finely
			// precise values lose digits.
			float arg1 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			float arg2 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			float arg3 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
			Framework.TransformUtil.SetPositioin(arg0, arg1, arg2, arg3);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int SetPositionXY(System.IntPtr L)
	{
		try
		{
			// The call takes three values: the Transform and two numbers, which are passed in
			// order as the second and third parameters.
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaInterface.ToLua.CheckObject<UnityEngine.Transform>(L, 1);
			float arg1 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			float arg2 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			Framework.TransformUtil.SetPositionXY(arg0, arg1, arg2);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int SetPositionZ(System.IntPtr L)
	{
		try
		{
			// Only two values are accepted: the Transform and a single number.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaInterface.ToLua.CheckObject<UnityEngine.Transform>(L, 1);
			float arg1 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			Framework.TransformUtil.SetPositionZ(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int SetLocalPositioin(System.IntPtr L)
	{
		try
		{
			// The argument shape is the same as SetPositioin, but this calls the local variant of
			// TransformUtil.
			LuaInterface.ToLua.CheckArgsCount(L, 4);
			UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaInterface.ToLua.CheckObject<UnityEngine.Transform>(L, 1);
			float arg1 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			float arg2 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			float arg3 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
			Framework.TransformUtil.SetLocalPositioin(arg0, arg1, arg2, arg3);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int SetLocalPositionXY(System.IntPtr L)
	{
		try
		{
			// The slot layout matches SetPositionXY, and the values are forwarded to the local
			// variant.
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaInterface.ToLua.CheckObject<UnityEngine.Transform>(L, 1);
			float arg1 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			float arg2 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			Framework.TransformUtil.SetLocalPositionXY(arg0, arg1, arg2);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int SetLocalPositionZ(System.IntPtr L)
	{
		try
		{
			// The slot layout matches SetPositionZ, with the Transform in slot 1 and one number in
			// slot 2.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaInterface.ToLua.CheckObject<UnityEngine.Transform>(L, 1);
			float arg1 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			Framework.TransformUtil.SetLocalPositionZ(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int ReorderPositionZByY(System.IntPtr L)
	{
		try
		{
			// The argument shape is the same as SetPositionXY. What the two numbers mean is
			// decided inside TransformUtil.ReorderPositionZByY.
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaInterface.ToLua.CheckObject<UnityEngine.Transform>(L, 1);
			float arg1 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			float arg2 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			Framework.TransformUtil.ReorderPositionZByY(arg0, arg1, arg2);
			// Zero is returned, so no result of the reorder is passed back to Lua.
			return 0;
		}
		catch (System.Exception e)
		{
			// Errors from the checks or from ReorderPositionZByY are raised in Lua here.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
