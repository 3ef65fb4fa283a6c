/*
 * Creates the shared T on the first access of instance. Dispose forgets the shared object only
 * when called on that same object, so disposing any other T leaves it in place, and the next
 * access after it is forgotten creates a new one.
 */
namespace Framework
{
	/// <summary>
	/// 单例基类：首次访问 instance 时创建共享实例，Dispose 后遗忘该实例，下次访问重新创建。
	/// </summary>
	public class Singleton<T> where T : class, new()
	{
		private static T _instance;

		public static T instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new T();
				}
				return _instance;
			}
		}

		public Singleton()
		{
		}

		public virtual void Dispose()
		{
			if (ReferenceEquals(_instance, this))
			{
				_instance = null;
			}
		}
	}
}
