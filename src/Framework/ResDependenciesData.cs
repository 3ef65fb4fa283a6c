/*
 * Keeps, for each bundle name, a list of the bundle names it depends on. The lists can be built
 * one entry at a time, merged from another instance, or decoded from a JSON object of string
 * arrays, and they can be serialized back to JSON. No list is deduplicated.
 * RemoveRedundantDependencies trims direct entries that one of the bundle's own dependencies
 * already lists.
 */
using System.Collections.Generic;

namespace Framework
{
	public class ResDependenciesData
	{
		private Dictionary<string, List<string>> _mapBundleName2dependencies = new Dictionary<string, List<string>>();

		public ResDependenciesData()
		{
		}

		/// <summary>
		/// Returns the live dictionary, so changes made by a caller alter this instance.
		/// </summary>
		public Dictionary<string, List<string>> GetAllDependencies()
		{
			return _mapBundleName2dependencies;
		}

		/// <summary>
		/// Appends the other instance's entries to this one's lists; for example, merging A→[B]
		/// into A→[B] gives A→[B, B].
		/// </summary>
		public void Add(ResDependenciesData resDependenciesData)
		{
			Dictionary<string, List<string>> dic = resDependenciesData.GetAllDependencies();
			foreach (var kv in dic)
			{
				AddDependencies(kv.Key, kv.Value);
			}
		}

		public void AddDependency(string bundleName, string dependencyName)
		{
			List<string> dependencies;
			if (!_mapBundleName2dependencies.TryGetValue(bundleName, out dependencies))
			{
				dependencies = new List<string>();
				_mapBundleName2dependencies.Add(bundleName, dependencies);
			}
			dependencies.Add(dependencyName);
		}

		public void AddDependencies(string bundleName, List<string> listDependency)
		{
			int length = listDependency.Count;
			for (int i = 0; i < length; i++)
			{
				string dependencyName = listDependency[i];
				AddDependency(bundleName, dependencyName);
			}
		}

		/// <summary>
		/// 返回null，说明 bundleName 并不存在
		/// </summary>
		/// <param name="bundleName"></param>
		/// <returns></returns>
		public List<string> GetDependencies(string bundleName)
		{
			List<string> dependencies;
			if (_mapBundleName2dependencies.TryGetValue(bundleName, out dependencies))
			{
				return dependencies;
			}
			return null;
		}

		/// <summary>
		/// Looks only one level down. Example: A→[B, C] with B→[C] finds C under B, so A becomes
		/// [B]; a name reachable only through two or more levels is kept.
		/// </summary>
		public void RemoveRedundantDependencies()
		{
			List<string> listRedundant = new List<string>();
			foreach (var kv in _mapBundleName2dependencies)
			{
				List<string> listDependency = kv.Value;
				for (int j = listDependency.Count - 1; j >= 0; j--)
				{
					List<string> listSecond = GetDependencies(listDependency[j]);
					if (listSecond != null)
					{
						for (int k = 0; k < listSecond.Count; k++)
						{
							string depName = listSecond[k];
							if (listDependency.Contains(depName))
							{
								listRedundant.Add(depName);
							}
						}
					}
				}

				for (int i = 0; i < listRedundant.Count; i++)
				{
					listDependency.Remove(listRedundant[i]);
				}
				listRedundant.Clear();
			}
		}

		public void Decode(string args)
		{
			// Expects a top-level JSON object whose values are arrays of strings; any other shape
			// fails with an InvalidCastException. Entries are added to whatever this instance
			// already holds.
			var dic = (Dictionary<string, object>)MiniJSON.Json.Deserialize(args);
			foreach (var kv in dic)
			{
				string key = kv.Key;
				List<object> dependencies = (List<object>)kv.Value;
				for (int i = 0; i < dependencies.Count; i++)
				{
					AddDependency(key, (string)dependencies[i]);
				}
			}
		}

		public string Encode()
		{
			return MiniJSON.Json.Serialize (_mapBundleName2dependencies);
		}
	}
}
