namespace Framework
{
	/// <summary>
	/// 资源加载方式
	/// </summary>
	public enum ResLoadType
	{
		/// <summary>
		/// url 直接用 WWW 下载（文本、字节、AB包）
		/// </summary>
		WWW,
		/// <summary>
		/// url 为资源路径，从其所在的AB包（及依赖包）中取出
		/// </summary>
		AssetBudnle
	}
}
