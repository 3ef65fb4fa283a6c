/*
 * Keeps the shaders of one AssetBundle resource in a name lookup, so Find can fall back to them
 * when Shader.Find returns null. SetResource retains the resource and Clear releases it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
	public class YShaderUtils
	{
		private static YResource _resourceShader;
		private static Dictionary<string, Shader> _mapName2shader;

		public YShaderUtils()
		{
		}

		/// <summary>
		/// 不应该管理生命周期
		/// </summary>
		/// <param name="resource"></param>
		public static void SetResource(YResource resource)
		{
			_resourceShader = resource;
			_resourceShader.Retain();

			_mapName2shader = new Dictionary<string, Shader>();
			UnityEngine.Object[] shaders = _resourceShader.GetAsset<AssetBundle>().LoadAllAssets();
			int length = shaders.Length;
			for(int i = 0; i < length; i++)
			{
				// Every asset in the bundle must be a Shader or the cast throws, and two shaders
				// with one name make Dictionary.Add throw.
				Shader shader = (Shader)shaders[i];
				_mapName2shader.Add(shader.name, shader);
			}
		}

		public static void Clear()
		{
			if(_resourceShader != null)
			{
				_resourceShader.Release();
				_resourceShader = null;
				_mapName2shader = null;
			}
		}

		public static Shader Find(string shaderName)
		{
			Shader shader = UnityEngine.Shader.Find(shaderName);
			if(shader == null)
			{
				// The indexer throws KeyNotFoundException for a name found in neither place, and
				// the lookup fails with NullReferenceException if SetResource was never called or
				// Clear ran.
				shader = _mapName2shader[shaderName];
			}
			return shader;
		}
	}
}
