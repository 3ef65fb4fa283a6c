using System.Collections.Generic;

namespace Framework
{
	/// <summary>
	/// 资源路径 -> 所在AB包名，例如 "Assets/.../ConfirmView.prefab" -> "view/system.ab"
	/// </summary>
	public class ResAssetPathData
	{
		private Dictionary<string, string> _mapAssetPath2bundleName = new Dictionary<string, string>();

		public ResAssetPathData()
		{
		}

		/// <summary>
		/// Later entries replace earlier ones for the same asset path.
		/// </summary>
		public void Add(ResAssetPathData assetPathData)
		{
			foreach (var kv in assetPathData._mapAssetPath2bundleName)
			{
				_mapAssetPath2bundleName[kv.Key] = kv.Value;
			}
		}

		/// <summary>
		/// 不存在时返回 null
		/// </summary>
		public string GetBundleName(string assetPath)
		{
			string bundleName;
			_mapAssetPath2bundleName.TryGetValue(assetPath, out bundleName);
			return bundleName;
		}

		/// <summary>
		/// JSON object: assetPath -> bundleName.
		/// </summary>
		public void Decode(string args)
		{
			var dic = (Dictionary<string, object>)MiniJSON.Json.Deserialize(args);
			foreach (var kv in dic)
			{
				_mapAssetPath2bundleName[kv.Key] = (string)kv.Value;
			}
		}
	}
}
