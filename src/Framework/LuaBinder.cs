using LuaInterface;

namespace Framework
{
	/// <summary>
	/// Registers the bound classes: Framework.Version, Framework.ResVersion, Framework.ScreenUtil and
	/// Framework.TransformUtil in the Framework table, the six singletons as globals
	/// (Singleton_Framework_ResManager ...).
	/// </summary>
	public static class LuaBinder
	{
		public static void Bind(LuaState L)
		{
			L.BeginModule(null);
			L.BeginModule("Framework");
			Framework_VersionWrap.Register(L);
			Framework_ResVersionWrap.Register(L);
			Framework_ScreenUtilWrap.Register(L);
			Framework_TransformUtilWrap.Register(L);
			L.EndModule();
			Framework_Singleton_Framework_ResManagerWrap.Register(L);
			Framework_Singleton_Framework_LuaResManagerWrap.Register(L);
			Framework_Singleton_Framework_HttpManagerWrap.Register(L);
			Framework_Singleton_Framework_AppEventDispatcherWrap.Register(L);
			Framework_Singleton_Core_GCManagerWrap.Register(L);
			Framework_Singleton_Core_StatManagerWrap.Register(L);
			L.EndModule();
		}
	}
}
