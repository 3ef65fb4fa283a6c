namespace Framework
{
	/// <summary>
	/// 网络请求管理的单例；脚本只经 Singleton_Framework_HttpManager 取得它。
	/// </summary>
	public class HttpManager : Singleton<HttpManager>
	{
	}
}
