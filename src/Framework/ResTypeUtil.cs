/*
 * Maps a path's extension to a ResType through a table filled once in the static constructor; an
 * unlisted extension, or a path with none, gives Text.
 */
using System.Collections.Generic;
using System.IO;

namespace Framework
{
	public static class ResTypeUtil
	{
		private static readonly Dictionary<string, ResType> _mapExt2resType;

		public static ResType GetFileResType(string path)
		{
			ResType resType;
			string extenstion = Path.GetExtension(path);
			// The default string comparer is case-sensitive, so ".PNG" is unlisted and returns
			// Text; a path without an extension yields "" and also Text.
			if (!_mapExt2resType.TryGetValue(extenstion, out resType))
			{
				resType = ResType.Text;
			}

			return resType;
		}

		static ResTypeUtil()
		{
			Dictionary<string, ResType> dic = new Dictionary<string, ResType>();
			dic.Add(".ab", ResType.AssetBundle);
			dic.Add(".jpg", ResType.Texture);
			dic.Add(".png", ResType.Texture);
			dic.Add(".txt", ResType.Text);
			dic.Add(".prefab", ResType.Prefab);
			dic.Add(".mat", ResType.Material);
			dic.Add(".bytes", ResType.Bytes);
			dic.Add(".json", ResType.Text);
			dic.Add(".asset", ResType.Bytes);
			dic.Add(".mp3", ResType.AudioClip);
			dic.Add(".wav", ResType.AudioClip);
			dic.Add(".mp4", ResType.VideoClip);
			dic.Add(".avi", ResType.VideoClip);
			_mapExt2resType = dic;
		}
	}
}
