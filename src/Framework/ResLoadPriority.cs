namespace Framework
{
	/// <summary>
	/// 加载优先级，从高到低；高优先级可抢占低优先级的加载器
	/// </summary>
	public enum ResLoadPriority
	{
		Highest,
		High,
		Medium,
		Low
	}
}
