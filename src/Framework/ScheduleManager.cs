/*
 * Runs frame-interval callbacks from Update and LateUpdate, each with its own list of FrameCounter
 * objects. While a list is walked, its lock flag is set, and add or remove calls are recorded as
 * TempFrameCount entries instead. These are replayed in order once the walk ends, so a callback
 * can register or unregister listeners without disturbing the loop. Adding an action already in a
 * list replaces its counter, so each action appears at most once per list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Framework
{
	/// <summary>
	/// 暂时不考虑暂停和重置，看使用情况确定是否添加
	/// </summary>
	public class ScheduleManager : MonoSingleton<ScheduleManager>
	{
		private bool _lockFrame;
		private bool _lockLateFrame;
		private List<FrameCounter> _listFrameCounter = new List<FrameCounter>();
		private List<TempFrameCount> _listTempFrameCount = new List<TempFrameCount>();
		private List<FrameCounter> _listLateFrameCounter = new List<FrameCounter>();
		private List<TempFrameCount> _listTempLateFrameCount = new List<TempFrameCount>();

		public ScheduleManager()
		{
		}

		#region interface LateUpdate
		public void Update()
		{
			_lockFrame = true;
			int length = _listFrameCounter.Count;
			// Walks backwards so that RemoveAt for a finished counter does not shift entries not
			// yet visited.
			for(int i = length - 1; i >= 0; i--)
			{
				FrameCounter frameCounter = _listFrameCounter[i];
				if(frameCounter.Update())
				{
					_listFrameCounter.RemoveAt(i);
				}
			}
			_lockFrame = false;

			// The lock is already cleared, so each replayed request takes the direct path; an add
			// followed by a remove of the same action in one pass leaves it removed.
			length = _listTempFrameCount.Count;
			for(int i = 0; i < length; i++)
			{
				TempFrameCount tempFrameCount = _listTempFrameCount[i];
				if(tempFrameCount.isAdd)
				{
					AddFrameListener(tempFrameCount.frame, tempFrameCount.action, tempFrameCount.times);
				}
				else
				{
					RemoveFrameListener(tempFrameCount.action);
				}
			}
			_listTempFrameCount.Clear();
		}

		public void LateUpdate()
		{
			_lockLateFrame = true;
			int length = _listLateFrameCounter.Count;
			for(int i = length - 1; i >= 0; i--)
			{
				FrameCounter frameCounter = _listLateFrameCounter[i];
				if(frameCounter.Update())
				{
					_listLateFrameCounter.RemoveAt(i);
				}
			}
			_lockLateFrame = false;
			
			length = _listTempLateFrameCount.Count;
			for(int i = 0; i < length; i++)
			{
				TempFrameCount tempFrameCount = _listTempLateFrameCount[i];
				if(tempFrameCount.isAdd)
				{
					AddLateFrameListener(tempFrameCount.frame, tempFrameCount.action, tempFrameCount.times);
				}
				else
				{
					RemoveLateFrameListener(tempFrameCount.action);
				}
			}
			_listTempLateFrameCount.Clear();
		}
		#endregion

		#region interface FrameCount
		/// <summary>
		/// A times of 0 repeats without end; re-adding an existing action restarts its frame count,
		/// run count and elapsed-time base.
		/// </summary>
		public void AddFrameListener(int frame, Action<float> action, int times = 0)
		{
			if(_lockFrame)
			{
				_listTempFrameCount.Add(new TempFrameCount(frame, action, times, true));
			}
			else
			{
				FrameCounter frameCounter = ContainsFrameCounter(action);
				if(frameCounter != null)
				{
					RemoveFrameListener(action);
				}
				frameCounter = new FrameCounter(frame, times, action);
				_listFrameCounter.Add(frameCounter);
			}
		}

		public void RemoveFrameListener(Action<float> action)
		{
			if(_lockFrame)
			{
				// For removal only the action matters; frame and times are placeholders.
				_listTempFrameCount.Add(new TempFrameCount(0, action, 0, false));
			}
			else
			{
				FrameCounter frameCounter = ContainsFrameCounter(action);
				if(frameCounter != null)
				{
					_listFrameCounter.Remove(frameCounter);
				}
			}
		}

		/// <summary>
		/// Matches by delegate equality, so a method group bound to the same target and method
		/// matches one registered earlier.
		/// </summary>
		private FrameCounter ContainsFrameCounter(Action<float> action)
		{
			int length = _listFrameCounter.Count;
			for(int i = length - 1; i >= 0; i--)
			{
				FrameCounter frameCounter = _listFrameCounter[i];
				if(frameCounter.Equals(action))
				{
					return frameCounter;
				}
			}
			return null;
		}

		/// <summary>
		/// Mirrors AddFrameListener for the LateUpdate list, with its own lock and request list.
		/// </summary>
		public void AddLateFrameListener(int frame, Action<float> action, int times = 0)
		{
			if(_lockLateFrame)
			{
				_listTempLateFrameCount.Add(new TempFrameCount(frame, action, times, true));
			}
			else
			{
				FrameCounter frameCounter = ContainsLateFrameCounter(action);
				if(frameCounter != null)
				{
					RemoveLateFrameListener(action);
				}
				frameCounter = new FrameCounter(frame, times, action);
				_listLateFrameCounter.Add(frameCounter);
			}
		}
		
		public void RemoveLateFrameListener(Action<float> action)
		{
			if(_lockLateFrame)
			{
				_listTempLateFrameCount.Add(new TempFrameCount(0, action, 0, false));
			}
			else
			{
				FrameCounter frameCounter = ContainsLateFrameCounter(action);
				if(frameCounter != null)
				{
					_listLateFrameCounter.Remove(frameCounter);
				}
			}
		}
		
		private FrameCounter ContainsLateFrameCounter(Action<float> action)
		{
			int length = _listLateFrameCounter.Count;
			for(int i = length - 1; i >= 0; i--)
			{
				FrameCounter frameCounter = _listLateFrameCounter[i];
				if(frameCounter.Equals(action))
				{
					return frameCounter;
				}
			}
			return null;
		}
		#endregion
	}
}
