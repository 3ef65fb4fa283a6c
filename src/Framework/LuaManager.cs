using LuaInterface;
using UnityEngine;

namespace Framework
{
	/// <summary>
	/// Owns the Lua state. Scripts are found in FileConfig.LocalProgramPath (updated) first, then in
	/// the app's StreamingAssets/Lua.
	/// </summary>
	public class LuaManager : MonoSingleton<LuaManager>
	{
		private LuaState _lua;

		/// <summary>The state Init made (tests fetch Lua functions from it).</summary>
		public LuaState luaState
		{
			get { return _lua; }
		}

		public void Init()
		{
			if (_lua != null)
			{
				_lua.Dispose();
			}
			_lua = new LuaState();
			_lua.SetPackagePath(FileConfig.LocalProgramPath + "/?.lua;" + Application.streamingAssetsPath + "/Lua/?.lua");
			LuaBinder.Bind(_lua);
		}

		/// <summary>
		/// require "main", then the global Main(splash).
		/// </summary>
		public void StartMain(GameObject splash)
		{
			_lua.Require("main");
			LuaFunction main = _lua.GetFunction("Main");
			main.Call(splash);
			main.Dispose();
		}

		public void GC()
		{
			if (_lua != null)
			{
				_lua.Collect();
			}
		}

		private void OnDestroy()
		{
			if (_lua != null)
			{
				_lua.Dispose();
				_lua = null;
			}
		}
	}
}
