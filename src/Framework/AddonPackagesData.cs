using System.Collections.Generic;

namespace Framework
{
	/// <summary>
	/// 已安装的插件包：key -> 版本号
	/// </summary>
	public class AddonPackagesData
	{
		private Dictionary<string, string> _mapKey2version = new Dictionary<string, string>();

		public AddonPackagesData()
		{
		}

		/// <summary>
		/// 已存在则更新版本
		/// </summary>
		public void AddPackage(string key, string version)
		{
			_mapKey2version[key] = version;
		}

		/// <summary>
		/// True when the package is there and its version is at least version (no version: any).
		/// </summary>
		public bool ContainsPackage(string key, string version)
		{
			string installed;
			if (!_mapKey2version.TryGetValue(key, out installed))
			{
				return false;
			}
			return string.IsNullOrEmpty(version) || Version.CompareVersion(installed, version);
		}

		/// <summary>
		/// JSON object: key -> version.
		/// </summary>
		public void Decode(string args)
		{
			var dic = (Dictionary<string, object>)MiniJSON.Json.Deserialize(args);
			foreach (var kv in dic)
			{
				_mapKey2version[kv.Key] = (string)kv.Value;
			}
		}
	}
}
