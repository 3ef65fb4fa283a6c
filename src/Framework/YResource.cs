/*
 * Holds one loaded resource: an object, bytes or text, or an error. It also tracks the callbacks
 * waiting for it, a listener count, a reference count and the resources it depends on. Any Set
 * method marks it done and fires the callbacks at once, and ResetWhenError clears the error state
 * and callbacks for a retry. Dispose releases each dependency and unloads an AssetBundle asset
 * along with objects loaded from it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DragonBones;

namespace Framework
{
	public class YResource : IDisposable
	{
		private UnityEngine.Object _asset;
		private byte[] _bytes;
		private string _text;

		private int _refCount;
		/// <summary>
		/// Counted apart from the event, so HasListener does not read the invocation list;
		/// RemoveListener decrements whether or not the action was attached.
		/// </summary>
		private int _listenerCount;
		private List<YResource> _listDpendence;
		private event Action<YResource> completeEvent;

		public YResource(string url, ResLoadType resLoadType)
		{
			this.url = url;
			this.resLoadType = resLoadType;
			resType = ResTypeUtil.GetFileResType(url);
			isDone = false;
			_listDpendence = new List<YResource>();
		}

		#region public property

		public string url
		{
			private set;
			get;
		}

		public ResType resType
		{
			private set;
			get;
		}

		public ResLoadType resLoadType
		{
			private set;
			get;
		}

		public bool isDone
		{
			private set;
			get;
		}

		public string error
		{
			private set;
			get;
		}

		#endregion

		public void ResetWhenError()
		{
			isDone = false;
			error = null;
			// The listeners were told of the error: a new load calls only its own callers.
			completeEvent = null;
			_listenerCount = 0;
		}

		public void AddDependence(YResource resource)
		{
			_listDpendence.Add(resource);
		}

		/// <summary>
		/// Adding the same action twice makes it run twice and counts it twice.
		/// </summary>
		public void AddListener(Action<YResource> action)
		{
			completeEvent += action;
			_listenerCount++;
		}

		public void RemoveListener(Action<YResource> action)
		{
			completeEvent -= action;
			_listenerCount--;
		}

		/// <summary>
		/// The callbacks run inside this call and see isDone already true; they stay attached
		/// afterwards.
		/// </summary>
		public void SetAsset(UnityEngine.Object asset)
		{
			_asset = asset;
			OnCompleted();
		}

		public void SetBytes(byte[] bytes)
		{
			_bytes = bytes;
			OnCompleted();
		}

		public void SetText(string text)
		{
			_text = text;
			OnCompleted();
		}

		/// <summary>
		/// An error also marks the resource done; Load tells success from failure only by whether
		/// error is empty.
		/// </summary>
		public void SetError(string error)
		{
			this.error = error;
			OnCompleted();
		}

		public UnityEngine.Object GetAsset()
		{
			return _asset;
		}

		public byte[] GetBytes()
		{
			return _bytes;
		}

		public string GetText()
		{
			return _text;
		}

		#region 引用计数
		/// <summary>
		/// A direct cast: an asset of another type throws InvalidCastException, and a null asset
		/// returns null.
		/// </summary>
		public T GetAsset<T>() where T : UnityEngine.Object
		{
			return (T)_asset;
		}

		public void Retain()
		{
			_refCount++;
		}

		/// <summary>
		/// Logs when the count is already zero but still decrements, so it can go negative; IsUnuse
		/// treats any value of zero or less as unused.
		/// </summary>
		public void Release()
		{
			if(_refCount <= 0)
			{
				Debug.LogError("Release resource wrong!!! url: " + url);
			}
			_refCount--;
		}

		public bool IsUnuse()
		{
			return (_refCount <= 0);
		}

		public bool HasListener()
		{
			return _listenerCount > 0;
		}
		#endregion

		#region IDisposable implementation
		public void Dispose()
		{
			// Each entry added with AddDependence is released once, so a dependency added twice is
			// released twice.
			int length = _listDpendence.Count;
			for(int i = 0; i < length; i++)
			{
				_listDpendence[i].Release();
			}
			_listDpendence.Clear();

			//减少AB包引用
			if(_asset is AssetBundle)
			{
				AssetBundle ab = (AssetBundle) _asset;
                ab.Unload(true);
			}
			
			_asset = null;

        }

        private void OnCompleted()
		{
			isDone = true;
			if(completeEvent != null)
			{
				completeEvent(this);
			}
		}

        /// <summary>
        /// 移除龙骨数据
        /// </summary>
        /// <param name="listDragonBonesData"></param>
        private void RemoveAllUnityDragonBonesData(List<UnityDragonBonesData> listDragonBonesData)
        {
            for (int i = 0; i < listDragonBonesData.Count; i++)
            {
                UnityDragonBonesData data = listDragonBonesData[i];
                data.RemoveFromFactory(true);
            }
        }
		#endregion
	}
}
