/*
 * Calls one callback every _frame-th Update with the real seconds elapsed since its previous call,
 * or since construction, and returns true once it has fired _times times; _times of zero or less
 * never ends. Example: frame 3, times 2 fires on calls 3 and 6 and returns true on call 6.
 */
using UnityEngine;
using System;

namespace Framework
{
	class FrameCounter
	{
		protected int _frame;
		protected int _times;
		protected Action<float> _action;

		protected int _frameCount;
		protected int _timeCount;

		protected float _lastStartTime;

		public FrameCounter(int frame, int times, Action<float> action)
		{
			_frame = frame;
			_times = times;
			_action = action;

			_frameCount = 0;
			_timeCount = 0;
			_lastStartTime = Time.realtimeSinceStartup;
		}

		public bool Update()
		{
			_frameCount ++;
			// A frame value of 1 or less fires on every call.
			if(_frameCount >= _frame)
			{
				float currentTime = Time.realtimeSinceStartup;
				float dTime = currentTime - _lastStartTime;
				_action(dTime);
				_frameCount = 0;
				_lastStartTime = currentTime;

				_timeCount ++;
				if(_times > 0 && _timeCount >= _times)
				{
					return true;
				}
			}
			return false;
		}

		public bool Equals(Action<float> action)
		{
			return _action == action;
		}
	}
}
