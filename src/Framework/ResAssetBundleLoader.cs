using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
	/// <summary>
	/// 按资源路径加载：先加载其AB包及全部依赖包（各自为缓存资源，WWW 加载，本地优先），
	/// 再从AB包中取出资源。The bundles become dependences of the asset's resource.
	/// </summary>
	public class ResAssetBundleLoader : ResLoader
	{
		private const int ProgressTotal = 100;

		private string _bundleUrl;
		private int _bundleCount;
		/// <summary>
		/// Bundle url -> its progress handle while its load is pending (null until Load returns).
		/// </summary>
		private Dictionary<string, IResLoaderProgress> _mapUrl2progress = new Dictionary<string, IResLoaderProgress>();
		/// <summary>
		/// Loaded bundles, each retained here until handed to the resource as a dependence.
		/// </summary>
		private List<YResource> _listBundle = new List<YResource>();
		private bool _isRequesting;

		public ResAssetBundleLoader(YResource resource, ResLoadPriority priority) : base(resource, priority)
		{
		}

		public override void GetProgress(out int current, out int total)
		{
			total = ProgressTotal * (_bundleCount > 0 ? _bundleCount : 1);
			current = ProgressTotal * _listBundle.Count;
			foreach (var kv in _mapUrl2progress)
			{
				if (kv.Value != null)
				{
					int c;
					int t;
					kv.Value.GetProgress(out c, out t);
					current += ProgressTotal * c / t;
				}
			}
		}

		public override void Dispose()
		{
			ReleaseBundles();
			base.Dispose();
		}

		protected override void CustomStartLoad()
		{
			string bundleName = ResManager.instance.GetBundleName(resource.url);
			if (string.IsNullOrEmpty(bundleName))
			{
				OnLoadFail("No asset bundle for: " + resource.url);
				return;
			}

			List<string> listBundleName = new List<string>();
			CollectBundles(bundleName, listBundleName);
			_bundleCount = listBundleName.Count;
			_bundleUrl = GetBundleUrl(bundleName);

			// A cached bundle calls back inside Load, so completion is checked only after all requests.
			_isRequesting = true;
			for (int i = 0; i < _bundleCount && _isRequesting; i++)
			{
				string url = GetBundleUrl(listBundleName[i]);
				_mapUrl2progress[url] = null;
				IResLoaderProgress progress = ResManager.instance.Load(url, ResLoadType.WWW, OnBundleLoaded, priority);
				if (_mapUrl2progress.ContainsKey(url))
				{
					_mapUrl2progress[url] = progress;
				}
			}
			_isRequesting = false;
			CheckComplete();
		}

		protected override void CustomCancelLoad()
		{
			CancelBundles();
			ReleaseBundles();
		}

		/// <summary>
		/// The bundle and all it depends on, directly or not, dependencies first.
		/// </summary>
		private void CollectBundles(string bundleName, List<string> listBundleName)
		{
			if (listBundleName.Contains(bundleName))
			{
				return;
			}
			List<string> dependencies = ResManager.instance.GetAllDependencies(bundleName);
			listBundleName.Add(bundleName);
			if (dependencies != null)
			{
				for (int i = 0; i < dependencies.Count; i++)
				{
					CollectBundles(dependencies[i], listBundleName);
				}
			}
		}

		private static string GetBundleUrl(string bundleName)
		{
			return FileUtil.GetFileUrl("Res/" + bundleName);
		}

		private void OnBundleLoaded(YResource bundle)
		{
			// A resource keeps its listeners, so a bundle that failed and is loaded again calls a loader that is done.
			if (!_mapUrl2progress.Remove(bundle.url))
			{
				return;
			}
			if (!string.IsNullOrEmpty(bundle.error))
			{
				_isRequesting = false;
				CancelBundles();
				ReleaseBundles();
				OnLoadFail(bundle.error);
				return;
			}

			bundle.Retain();
			_listBundle.Add(bundle);
			if (!_isRequesting)
			{
				CheckComplete();
			}
		}

		private void CheckComplete()
		{
			if (resource == null || !isLoading || _listBundle.Count < _bundleCount)
			{
				return;
			}

			AssetBundle assetBundle = null;
			for (int i = 0; i < _listBundle.Count; i++)
			{
				YResource bundle = _listBundle[i];
				// The Retain taken in OnBundleLoaded now belongs to the asset's resource.
				resource.AddDependence(bundle);
				if (bundle.url == _bundleUrl)
				{
					assetBundle = bundle.GetAsset<AssetBundle>();
				}
			}
			_listBundle.Clear();

			UnityEngine.Object asset = assetBundle.LoadAsset(resource.url);
			if (asset == null)
			{
				OnLoadFail("Asset not found in " + _bundleUrl + ": " + resource.url);
			}
			else
			{
				OnLoadSuccess(asset);
			}
		}

		private void CancelBundles()
		{
			if (_mapUrl2progress.Count == 0)
			{
				return;
			}
			List<string> listUrl = new List<string>(_mapUrl2progress.Keys);
			_mapUrl2progress.Clear();
			for (int i = 0; i < listUrl.Count; i++)
			{
				ResManager.instance.Cancel(listUrl[i], OnBundleLoaded);
			}
		}

		private void ReleaseBundles()
		{
			for (int i = 0; i < _listBundle.Count; i++)
			{
				_listBundle[i].Release();
			}
			_listBundle.Clear();
		}
	}
}
