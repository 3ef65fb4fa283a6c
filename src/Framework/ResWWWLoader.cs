/*
 * Starts a WWW download when the base loader asks, then checks it once per frame through a
 * ScheduleManager listener. When the download is done, it removes the listener, takes the result
 * according to the resource type, disposes the request and reports success or failure. Stop drops
 * a running request on cancel and dispose. Progress reads the live request, and otherwise the
 * stored value: 0 before and after a failure, 100 after success.
 */
using UnityEngine;

namespace Framework
{
	/// <summary>
	/// 用 WWW 加载 url：Text 取文本，AssetBundle 取AB包，其余取字节。
	/// Completion is polled every frame through ScheduleManager.
	/// </summary>
	public class ResWWWLoader : ResLoader
	{
		private const int ProgressTotal = 100;

		private WWW _www;
		private int _current;

		public ResWWWLoader(YResource resource, ResLoadPriority priority) : base(resource, priority)
		{
		}

		public override void GetProgress(out int current, out int total)
		{
			// For example, a live progress of 0.456 gives 45; the cast truncates.
			current = _www != null ? (int)(_www.progress * ProgressTotal) : _current;
			total = ProgressTotal;
		}

		public override void Dispose()
		{
			Stop();
			base.Dispose();
		}

		protected override void CustomStartLoad()
		{
			_current = 0;
			_www = new WWW(resource.url);
			ScheduleManager.instance.AddFrameListener(1, OnTick);
		}

		protected override void CustomCancelLoad()
		{
			Stop();
		}

		private void OnTick(float deltaTime)
		{
			// A removal made while ScheduleManager iterates is deferred, so a stopped loader may still tick once.
			if (_www == null || !_www.isDone)
			{
				return;
			}

			// Clearing _www first makes later ticks and Stop do nothing for a request that is
			// already being finished.
			WWW www = _www;
			_www = null;
			ScheduleManager.instance.RemoveFrameListener(OnTick);

			if (!string.IsNullOrEmpty(www.error))
			{
				// The message is read before Dispose.
				string error = www.error;
				www.Dispose();
				OnLoadFail(error);
				return;
			}

			// Progress is set to 100 before the success callbacks run, so they see 100 of 100.
			_current = ProgressTotal;
			switch (resource.resType)
			{
				case ResType.Text:
					string text = www.text;
					www.Dispose();
					OnLoadSuccess(text);
					break;
				case ResType.AssetBundle:
					AssetBundle bundle = www.assetBundle;
					www.Dispose();
					// A download whose data is not an asset bundle gives a null bundle, which is
					// reported as a failure naming the url.
					if (bundle == null)
					{
						OnLoadFail("Not an asset bundle: " + resource.url);
					}
					else
					{
						OnLoadSuccess(bundle);
					}
					break;
				default:
					byte[] bytes = www.bytes;
					www.Dispose();
					OnLoadSuccess(bytes);
					break;
			}
		}

		private void Stop()
		{
			// The null check makes repeated calls, or calls after completion, do nothing.
			if (_www != null)
			{
				ScheduleManager.instance.RemoveFrameListener(OnTick);
				_www.Dispose();
				_www = null;
			}
		}
	}
}
