using System;
using System.Collections.Generic;

namespace Framework
{
	/// <summary>
	/// 管理正在工作的加载器。
	/// At most MaxLoaderCount WWW loaders run at once. An asset-bundle loader holds no slot: it only
	/// waits for its bundles, which are WWW loads of their own, so it can never keep them from a slot.
	/// </summary>
	public class ResLoaderManager
	{
		public const int MaxLoaderCount = 5;

		/// <summary>
		/// A preempted loader's resource, with the loader's priority, to be put back in the waiting queue.
		/// </summary>
		public event Action<YResource, ResLoadPriority> resourceRollbackEvent;

		private List<ResLoader> _listLoader = new List<ResLoader>();
		private int _slotCount;

		public ResLoaderManager()
		{
		}

		public ResLoader GetLoader(YResource resource)
		{
			int length = _listLoader.Count;
			for (int i = 0; i < length; i++)
			{
				if (_listLoader[i].resource == resource)
				{
					return _listLoader[i];
				}
			}
			return null;
		}

		/// <summary>
		/// 未达上限时创建加载器，否则返回 null
		/// </summary>
		public ResLoader TryCreateLoader(YResource resource, ResLoadPriority priority)
		{
			if (resource.resLoadType == ResLoadType.WWW && _slotCount >= MaxLoaderCount)
			{
				return null;
			}
			return CreateLoader(resource, priority);
		}

		/// <summary>
		/// Cancels the lowest-priority WWW loader below priority (the latest started among equals),
		/// rolls its resource back and gives the slot to resource; null when there is none.
		/// </summary>
		public ResLoader PreemptLoader(YResource resource, ResLoadPriority priority)
		{
			ResLoader target = null;
			for (int i = _listLoader.Count - 1; i >= 0; i--)
			{
				ResLoader loader = _listLoader[i];
				// A loader whose resource is done is only finishing (its listeners run) and is not taken.
				if (IsHoldingSlot(loader) && !loader.resource.isDone && loader.priority > priority
					&& (target == null || loader.priority > target.priority))
				{
					target = loader;
				}
			}

			if (target == null)
			{
				return null;
			}
			Cancel(target, true);
			return CreateLoader(resource, priority);
		}

		/// <summary>
		/// rollback: 资源重新进入等待队列（抢占时）
		/// </summary>
		public void Cancel(ResLoader loader, bool rollback)
		{
			loader.CancelLoad();
			// The rollback retains the resource before RemoveLoader's Dispose releases it.
			if (rollback && resourceRollbackEvent != null)
			{
				resourceRollbackEvent(loader.resource, loader.priority);
			}
			RemoveLoader(loader);
		}

		public void RemoveLoader(ResLoader loader)
		{
			if (_listLoader.Remove(loader))
			{
				if (IsHoldingSlot(loader))
				{
					_slotCount--;
				}
				loader.Dispose();
			}
		}

		/// <summary>
		/// Disposes the loaders without cancelling through ResManager, which is being disposed too.
		/// </summary>
		public void Dispose()
		{
			int length = _listLoader.Count;
			for (int i = 0; i < length; i++)
			{
				_listLoader[i].Dispose();
			}
			_listLoader.Clear();
			_slotCount = 0;
			resourceRollbackEvent = null;
		}

		private ResLoader CreateLoader(YResource resource, ResLoadPriority priority)
		{
			ResLoader loader;
			if (resource.resLoadType == ResLoadType.WWW)
			{
				loader = new ResWWWLoader(resource, priority);
				_slotCount++;
			}
			else
			{
				loader = new ResAssetBundleLoader(resource, priority);
			}
			_listLoader.Add(loader);
			return loader;
		}

		private static bool IsHoldingSlot(ResLoader loader)
		{
			return loader is ResWWWLoader;
		}
	}
}
