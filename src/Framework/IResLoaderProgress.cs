namespace Framework
{
	/// <summary>
	/// 加载进度：current / total
	/// </summary>
	public interface IResLoaderProgress
	{
		void GetProgress(out int current, out int total);
	}
}
