namespace Framework
{
	/// <summary>
	/// Lua 侧资源管理的单例；脚本只经 Singleton_Framework_LuaResManager 取得它。
	/// </summary>
	public class LuaResManager : Singleton<LuaResManager>
	{
	}
}
