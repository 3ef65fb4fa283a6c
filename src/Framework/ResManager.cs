/*
 * Loads resources through a cache, a loader manager that may decline to create a loader, and one
 * waiting queue per priority. Load reuses the cached resource for a URL. A finished, error-free
 * resource calls back at once; otherwise the callback is attached and a loader is sought only on
 * the first request or after an error. Each completion or cancellation starts the next waiting
 * resource from the highest non-empty priority. Each queued resource holds one retain while it
 * waits. A progress proxy per URL lives from Load until that URL's loader completes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Framework
{
	public class ResManager : Singleton<ResManager>
	{
		private ResLoaderManager _loaderManager;
		private ResDependenciesData _resDependenciesData;
		private ResAssetPathData _assetPathData;
		private AddonPackagesData _addonPackagesData;
		private ResCache _resCache;

		/// <summary>
		/// Listed from highest to lowest; dequeuing and removal scan in this order.
		/// </summary>
		private static readonly ResLoadPriority[] LoadPrioritys =
		{
			ResLoadPriority.Highest,
			ResLoadPriority.High,
			ResLoadPriority.Medium,
			ResLoadPriority.Low
		};

		private Dictionary<ResLoadPriority, Queue<YResource>> _mapPriority2resources;
		/// <summary>
		/// 方便移除调用情况下使用
		/// </summary>
		private Queue<YResource> _tempQueue;
		/// <summary>
		/// Entries are added by Load and removed in OnLoadCompleted; the progress is not removed
		/// when a URL is cancelled.
		/// </summary>
		private Dictionary<string, ResLoaderProgressProxy> _mapUrl2progress;

		public ResManager() : base()
		{
			_loaderManager = new ResLoaderManager();
			// Resources handed back by the loader manager are put back into the waiting queue at
			// the priority it reports.
			_loaderManager.resourceRollbackEvent += OnResourceRollback;

			_mapPriority2resources = new Dictionary<ResLoadPriority, Queue<YResource>>();
			_mapUrl2progress = new Dictionary<string, ResLoaderProgressProxy>();

			_resCache = new ResCache();
		}

		/// <summary>
		/// 换场景重置资源配置
		/// </summary>
		/// <param name="dependenciesData"></param>
		/// <param name="assetPathData"></param>
		/// <param name="addonPackagesData"></param>
		public void ResetAssetBundleSetting(ResDependenciesData dependenciesData, ResAssetPathData assetPathData, AddonPackagesData addonPackagesData)
		{
			// Keeps the given objects by reference; AddAssetBundleSetting later merges into these
			// same instances, so the caller's objects change.
			_resDependenciesData = dependenciesData;
			_assetPathData = assetPathData;
			_addonPackagesData = addonPackagesData;
		}

		/// <summary>
		/// 添加插件包
		/// </summary>
		/// <param name="key"></param>
		/// <param name="version"></param>
		public void AddAddonPackage(string key, string version)
		{
			// Needs ResetAssetBundleSetting to have been called first, or the field is null.
			_addonPackagesData.AddPackage(key, version);
		}

		/// <summary>
		/// 换场景叠加资源配置
		/// </summary>
		/// <param name="dependenciesData"></param>
		/// <param name="assetPathData"></param>
		public void AddAssetBundleSetting(ResDependenciesData dependenciesData, ResAssetPathData assetPathData)
		{
			_resDependenciesData.Add(dependenciesData);
			_assetPathData.Add(assetPathData);
		}

		#region 加载接口
		public IResLoaderProgress GetResLoaderProgress(string url)
		{
			// Uses the indexer, so it throws KeyNotFoundException for a URL with no load in
			// progress, whether never requested or already completed.
			return _mapUrl2progress[url];
		}

		/// <summary>
		/// 使用默认优先级加载资源
		/// </summary>
		/// <param name="url"></param>
		/// <param name="completeCallback"></param>
		public IResLoaderProgress Load(string url, ResLoadType resLoadType, Action<YResource> completeCallback)
		{
			return Load(url, resLoadType, completeCallback, ResLoadPriority.Medium);
		}

		/// <summary>
		/// 使用指定优先级加载资源
		/// </summary>
		/// <param name="url"></param>
		/// <param name="completeCallback"></param>
		/// <param name="priority"></param>
		public IResLoaderProgress Load(string url, ResLoadType resLoadType, Action<YResource> completeCallback, ResLoadPriority priority)
		{
			YResource resource = _resCache.GetResource(url);
			bool isFirstLoad = false;
			if (resource == null)
			{
				isFirstLoad = true;
				resource = _resCache.CreateResource(url, resLoadType);
			}

			// A finished resource with an empty error calls back synchronously and returns null
			// instead of a progress handle.
			if (resource.isDone)
			{
				if (string.IsNullOrEmpty(resource.error))
				{
					completeCallback(resource);
					return null;
				}

				// A failed resource is reset and handled like a first load; ResetWhenError drops
				// the callbacks that were already told of the error.
				isFirstLoad = true;
				resource.ResetWhenError();
			}

			ResLoaderProgressProxy progress;
			if (!_mapUrl2progress.TryGetValue(url, out progress))
			{
				progress = new ResLoaderProgressProxy();
				_mapUrl2progress.Add(url, progress);
			}

			// The callback is attached before any load starts, so the completion reaches it.
			resource.AddListener(completeCallback);

			// A second request while a load is queued or running only adds its callback and shares
			// the same progress proxy.
			if (isFirstLoad)
			{
				if (TryLoadResource(resource, priority, progress) == false)
				{
					WaitingForLoad(resource, priority);
				}
			}

			return progress;
		}

		/// <summary>
		/// The load is stopped only when the last callback is removed: a waiting resource leaves
		/// its queue, and a loading one has its loader cancelled, after which the next waiting
		/// resource is tried.
		/// </summary>
		public void Cancel(string url, Action<YResource> completeCallback)
		{
			YResource resource = _resCache.GetResource(url);
			if(resource != null)
			{
				resource.RemoveListener(completeCallback);
				if(resource.HasListener() == false)
				{
					ResLoader loader = _loaderManager.GetLoader(resource);
					if(loader == null)
					{
						RemoveFromWaiting(resource);
					}
					else
					{
						_loaderManager.Cancel(loader, false);
						TryLoadNext();
					}
				}
			}
		}
		#endregion

		public override void Dispose()
		{
			_resDependenciesData = null;
			_assetPathData = null;
			if (_tempQueue != null)
			{
				_tempQueue.Clear();
				_tempQueue = null;
			}
			_mapPriority2resources.Clear();
			_mapPriority2resources = null;
			_resCache.Dispose();
			_resCache = null;
			_loaderManager.Dispose();
			_loaderManager = null;
			base.Dispose();
		}

		public List<string> GetAllDependencies(string bundleName)
		{
			return _resDependenciesData.GetDependencies(bundleName);
		}

		public string GetBundleName(string assetPath)
		{
			return _assetPathData.GetBundleName(assetPath);
		}

		/// <summary>
		/// 是否存在指定key的插件包
		/// </summary>
		/// <param name="addonKey"></param>
		/// <param name="version">包含版本判断</param>
		/// <returns></returns>
		public bool IsAddonPackageExist(string addonKey, string version)
		{
			return _addonPackagesData.ContainsPackage(addonKey, version);
		}

		public void GC()
		{
			_resCache.RemoveUnuseResource();
		}

		private void OnResourceRollback(YResource resource, ResLoadPriority priority)
		{
			WaitingForLoad(resource, priority);
		}

		/// <summary>
		/// 尝试加载资源
		/// 1. 如果有可用加载器直接加载
		/// 2. 如果没有可用加载器尝试创建新的加载器加载
		/// 3. 如果无法创建新的加载器，尝试抢占加载
		/// 4. 如果优先级较低无法抢占， 等待加载
		/// </summary>
		/// <param name="resource"></param>
		/// <param name="priority"></param>
		/// <returns>是否加载成功</returns>
		private bool TryLoadResource(YResource resource, ResLoadPriority priority, ResLoaderProgressProxy progress)
		{
			// A resource that already has a loader counts as loading and is not started or
			// subscribed again.
			ResLoader loader = _loaderManager.GetLoader(resource);
			if (loader == null)
			{
				loader = _loaderManager.TryCreateLoader(resource, priority);
				if (loader == null)
				{
					loader = _loaderManager.PreemptLoader(resource, priority);
				}

				if (loader != null)
				{
					// The progress is null when TryLoadNext finds no proxy for the URL.
					if(progress != null)
					{
						progress.SetLoader(loader);
					}
					loader.completeEvent += OnLoadCompleted;
					loader.StartLoad();
					return true;
				}

				return false;
			}
			return true;
		}

		private void WaitingForLoad(YResource resource, ResLoadPriority priority)
		{
			Queue<YResource> queue;
			if (!_mapPriority2resources.TryGetValue(priority, out queue))
			{
				queue = new Queue<YResource>();
				_mapPriority2resources.Add(priority, queue);
			}
			// The retain counts the queue as a holder; TryLoadNext or RemoveFromWaiting balances
			// it with a Release.
			resource.Retain();
			queue.Enqueue(resource);
		}

		private void RemoveFromWaiting(YResource resource)
		{
			int length = LoadPrioritys.Length;
			for (int i = 0; i < length; i++)
			{
				ResLoadPriority priority = LoadPrioritys[i];
				Queue<YResource> queue;
				if(_mapPriority2resources.TryGetValue(priority, out queue))
				{
					if(queue.Contains(resource))
					{
						RemoveResourceFromQueue(queue, resource);
						resource.Release();
						// Stops at the first priority whose queue holds the resource, so only one
						// retain is released.
						break;
					}
				}
			}
		}

		/// <summary>
		/// Drains the queue into the scratch queue, skipping every occurrence of the resource, then
		/// refills it, so the rest keep their order; the scratch queue is empty between calls.
		/// </summary>
		private void RemoveResourceFromQueue(Queue<YResource> queue, YResource toRemove)
		{
			if(_tempQueue == null)
			{
				_tempQueue = new Queue<YResource>();
			}
			while(queue.Count > 0)
			{
				YResource res = queue.Dequeue();
				if(res != toRemove)
				{
					_tempQueue.Enqueue(res);
				}
			}
			while(_tempQueue.Count > 0)
			{
				queue.Enqueue(_tempQueue.Dequeue());
			}
		}

		/// <summary>
		/// Starts at most one resource per call, taken from the highest priority that has one
		/// waiting.
		/// </summary>
		private void TryLoadNext()
		{
			YResource resource = null;
			ResLoadPriority nextPriority = ResLoadPriority.Low;
			int length = LoadPrioritys.Length;
			for (int i = 0; i < length; i++)
			{
				nextPriority = LoadPrioritys[i];
				resource = DequeueResource(nextPriority);
				if (resource != null)
				{
					break;
				}
			}

			if (resource != null)
			{
				// Release comes before the attempt; if no loader is free, WaitingForLoad retains
				// again, so the count for the queue stays at one.
				resource.Release();

				ResLoaderProgressProxy progress = null;
				_mapUrl2progress.TryGetValue(resource.url, out progress);
				if (TryLoadResource(resource, nextPriority, progress) == false)
				{
					WaitingForLoad(resource, nextPriority);
				}
			}
		}

		private YResource DequeueResource(ResLoadPriority priority)
		{
			Queue<YResource> queue;
			if (_mapPriority2resources.TryGetValue(priority, out queue))
			{
				if (queue.Count > 0)
				{
					return queue.Dequeue();
				}
			}
			return null;
		}

		#region event
		/// <summary>
		/// Removes the URL's progress entry and the loader, then uses the freed capacity for the
		/// next waiting resource.
		/// </summary>
		private void OnLoadCompleted(ResLoader loader)
		{
			string url = loader.resource.url;
			ResLoaderProgressProxy progress = _mapUrl2progress[url];
			progress.SetLoader(null);
			_mapUrl2progress.Remove(url);
			_loaderManager.RemoveLoader(loader);

			TryLoadNext();
		}
		#endregion
	}
}
