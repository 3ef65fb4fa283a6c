/*
 * Records one deferred add or remove request for ScheduleManager; when isAdd is false only the
 * action is used.
 */
using UnityEngine;
using System;

namespace Framework
{
	struct TempFrameCount
	{
		public bool isAdd;
		public int frame;
		public int times;
		public Action<float> action;

		public TempFrameCount(int frame, Action<float> action, int times, bool isAdd)
		{
			this.frame = frame;
			this.times = times;
			this.action = action;
			this.isAdd = isAdd;
		}
	}
}
