using System.Collections.Generic;

namespace Framework
{
	/// <summary>
	/// 资源缓存：每个 url 一个 YResource，供所有调用者共享
	/// </summary>
	public class ResCache
	{
		private Dictionary<string, YResource> _mapUrl2resource = new Dictionary<string, YResource>();
		private List<YResource> _listUnuse = new List<YResource>();

		public ResCache()
		{
		}

		/// <summary>
		/// An unfinished resource that no one holds (its load was cancelled: no loader, not waiting)
		/// is dropped, so the url loads again from scratch.
		/// </summary>
		public YResource GetResource(string url)
		{
			YResource resource;
			if (_mapUrl2resource.TryGetValue(url, out resource))
			{
				if (!resource.isDone && resource.IsUnuse())
				{
					_mapUrl2resource.Remove(url);
					resource.Dispose();
					return null;
				}
				return resource;
			}
			return null;
		}

		public YResource CreateResource(string url, ResLoadType resLoadType)
		{
			YResource resource = new YResource(url, resLoadType);
			_mapUrl2resource[url] = resource;
			return resource;
		}

		/// <summary>
		/// Disposes every resource no one holds; disposing releases its dependences, which may then
		/// be unused too, so it repeats until none is left.
		/// </summary>
		public void RemoveUnuseResource()
		{
			do
			{
				_listUnuse.Clear();
				foreach (var kv in _mapUrl2resource)
				{
					if (kv.Value.IsUnuse())
					{
						_listUnuse.Add(kv.Value);
					}
				}

				int length = _listUnuse.Count;
				for (int i = 0; i < length; i++)
				{
					YResource resource = _listUnuse[i];
					_mapUrl2resource.Remove(resource.url);
					resource.Dispose();
				}
			}
			while (_listUnuse.Count > 0);
		}

		public void Dispose()
		{
			foreach (var kv in _mapUrl2resource)
			{
				kv.Value.Dispose();
			}
			_mapUrl2resource.Clear();
			_listUnuse.Clear();
		}
	}
}
