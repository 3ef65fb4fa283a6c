/*
 * Each Awake sets instance to the newest object, so instance is null before any Awake. Overrides
 * must call base.Awake.
 */
using UnityEngine;

namespace Framework
{
	/// <summary>
	/// MonoBehaviour 单例：Awake 时记录实例。
	/// </summary>
	public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
	{
		public static T instance { get; private set; }

		public virtual void Awake()
		{
			instance = (T)this;
		}
	}
}
