/*
 * Adds a press-and-release scale pulse to a UI Button and holds back click callbacks until the
 * release animation ends. A pointer press makes Update grow the transform from its scale at Awake
 * to 1.1 times over 0.1 s. A release queues a 0.05 s shrink back to that scale, which starts only
 * after the grow has finished. A click seen during these phases is remembered, and when the shrink
 * completes the Lua listeners run, then the C# listeners. Adding a listener that is already
 * registered does nothing, and Lua listeners are disposed when they are removed or when the
 * component is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

using UnityEngine.UI;
using UnityEngine.EventSystems;
using LuaInterface;

namespace Framework
{
	/// <summary>
	/// 暂时不考虑工作在Update堆栈中的情况，只处理UI情况下的按钮点击
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class ButtonTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
	{
		/// <summary>
		/// 点击缩放, 缩放到1.1, 过程0.1秒
		/// </summary>
		private static readonly AnimationCurve ClickDownAnimationCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.1f, 1.1f));
		/// <summary>
		/// 点击缩放, 从1.1收到1.0, 过程0.05秒
		/// </summary>
		private static readonly AnimationCurve ClickUpAnimationCurve = new AnimationCurve(new Keyframe(0f, 1.1f), new Keyframe(0.05f, 1f));

		/// <summary>
		/// Each duration equals the time of its curve's last key, so clamping the elapsed time to
		/// it makes Evaluate land exactly on the end value (1.1 for press, 1.0 for release).
		/// </summary>
		private const float ClickDownAnimationDuration = 0.1f;
		private const float ClickUpAnimationDuration = 0.05f;

		[HideInInspector]
		public Button button;

		/// <summary>
		/// The animation state lives in four flags: press phase pending or running, click seen,
		/// release phase pending or running, and whether Update has any animation work to do.
		/// </summary>
		private bool _isClickDown;
		private bool _isClick;
		private bool _isClickUp;
		private bool _isPlay;

		private Vector3 _sourceScale;
		/// <summary>
		/// A value of -1 means the current phase has not started; the next Update only records the
		/// start time, so each phase changes the scale from its second frame on.
		/// </summary>
		private float _lastAnimateTime = -1f;

		private List<LuaListener> _listLuaListener = new List<LuaListener>();
		private List<UIClickListener> _listCsharpListener = new List<UIClickListener>();

		/// <summary>
		/// Returns the existing component or adds one; because of RequireComponent, Unity also adds
		/// a Button if the object lacks one.
		/// </summary>
		public static ButtonTrigger Get(Transform transform)
		{
			ButtonTrigger buttonTrigger = transform.GetComponent<ButtonTrigger>();
			if(buttonTrigger == null)
			{
				buttonTrigger = transform.gameObject.AddComponent<ButtonTrigger>();
			}
			return buttonTrigger;
		}

		/// <summary>
		/// Copies the shared ColorBlock (a struct) and flattens every tint to white with no fade,
		/// so the scale pulse is the only press feedback; disabled buttons still turn gray.
		/// </summary>
		public void Awake()
		{
			button = GetComponent<Button>();
			ColorBlock block = Global.ColorBlock;
			block.normalColor = Color.white;
			block.highlightedColor = Color.white;
			block.pressedColor = Color.white;
			block.disabledColor = Color.gray;
			block.colorMultiplier = 1;
			block.fadeDuration = 0;

			button.colors = block;

			// Captured once, so every animation frame scales relative to this value, and a scale
			// set by other code later is overwritten while a pulse plays.
			_sourceScale = transform.localScale;
		}

		private void Update()
		{
			if(_isPlay)
			{
				if(_isClickDown)
				{
					if(_lastAnimateTime < 0)
					{
						_lastAnimateTime = Time.realtimeSinceStartup;
					}
					else
					{
						float dTime = Time.realtimeSinceStartup - _lastAnimateTime;
						if(dTime > ClickDownAnimationDuration)
						{
							dTime = ClickDownAnimationDuration;
						}
						// The keys use the default zero tangents, so the curve eases in and out;
						// for example, 0.05 s after the press starts it evaluates to 1.05.
						float scale = ClickDownAnimationCurve.Evaluate(dTime);
						Vector3 scalePoint = Global.Vec3;
						scalePoint.x = scale * _sourceScale.x;
						scalePoint.y = scale * _sourceScale.y;
						scalePoint.z = scale * _sourceScale.z;
						transform.localScale = scalePoint;

						// Ending the press phase resets the timer, so a release queued during the
						// grow starts its own timer in this same Update.
						if(dTime >= ClickDownAnimationDuration)
						{
							_isClickDown = false;
							_lastAnimateTime = -1;
						}
					}
				}

				// The release phase waits until the grow has finished, so a quick tap still
				// reaches 1.1 before shrinking.
				if(!_isClickDown && _isClickUp)
				{
					if(_lastAnimateTime < 0)
					{
						_lastAnimateTime = Time.realtimeSinceStartup;
					}
					else
					{
						float dTime = Time.realtimeSinceStartup - _lastAnimateTime;
						if(dTime > ClickUpAnimationDuration)
						{
							dTime = ClickUpAnimationDuration;
						}

						float scale = ClickUpAnimationCurve.Evaluate(dTime);
						Vector3 scalePoint = Global.Vec3;
						scalePoint.x = scale * _sourceScale.x;
						scalePoint.y = scale * _sourceScale.y;
						scalePoint.z = scale * _sourceScale.z;
						transform.localScale = scalePoint;

						if(dTime >= ClickUpAnimationDuration)
						{
							_isClickUp = false;
							_lastAnimateTime = -1;
							// Listeners run only after the button is back at its original scale,
							// one frame after the shrink's last step begins.
							if(_isClick)
							{
								_isClick = false;

								InvokeClickListener();
							}
						}
					}
				} 

				// With both phases finished, Update stops its work until the next press or release
				// sets the play flag again.
				if(!_isClickDown && !_isClickUp)
				{
					_isPlay = false;
				}
			}
		}

		#region IPointerDownHandler implementation

		public void OnPointerDown(PointerEventData eventData)
		{
			// A press during a running animation is ignored, so a pulse is not restarted halfway.
			if(button.interactable && !_isPlay)
			{
				_isClickDown = true;
				_isPlay = true;

				_lastAnimateTime = -1;
			}
		}

		#endregion

		#region IPointerClickHandler implementation

		public void OnPointerClick(PointerEventData eventData)
		{
			// && binds tighter than ||, so this reads (interactable and idle) or pressing or
			// releasing; in the usual down, up, click order the release flag is already set, so
			// the click is recorded.
			if(button.interactable && !_isPlay || _isClickDown || _isClickUp)
			{
				_isClick = true;
			}
		}

		#endregion

		#region IPointerUpHandler implementation
		
		public void OnPointerUp(PointerEventData eventData)
		{
			// A release while idle after a completed grow starts the shrink on its own; a release
			// during the grow is always queued, even if the button became non-interactable
			// meanwhile.
			if(button.interactable && !_isPlay || _isClickDown)
			{
				_isClickUp = true;
				_isPlay = true;
			}
		}

		#endregion

		/// <summary>
		/// Only Lua listeners hold something that needs Dispose; the C# listener list is just
		/// emptied.
		/// </summary>
		private void OnDestroy()
		{
			int length = _listLuaListener.Count;
			for(int i = 0; i < length; i++)
			{
				_listLuaListener[i].Dispose();
			}
			_listLuaListener.Clear();
			_listCsharpListener.Clear();
		}

		public void InvokeClickListener()
		{
			// A copy is walked, so a listener may remove itself or another while the listeners run.
			foreach(LuaListener listener in _listLuaListener.ToArray())
			{
				listener.Invoke();
			}

			foreach(UIClickListener listener in _listCsharpListener.ToArray())
			{
				listener.Invoke();
			}
		}

		/// <summary>
		/// Lua listeners are matched on both the function and its table, so the same function bound
		/// to two tables gives two listeners; on a duplicate add, the new args are discarded.
		/// </summary>
		public void AddClickListener(LuaFunction callback, LuaTable callObject, params object[] args)
		{
			int index = FindLuaListener(callback, callObject);
			if(index == -1)
			{
				LuaListener listener = new LuaListener(callback, callObject, args);
				_listLuaListener.Add(listener);
			}
		}

		public void RemoveClickListener(LuaFunction callback, LuaTable callObject)
		{
			int index = FindLuaListener(callback, callObject);
			if(index != -1)
			{
				_listLuaListener[index].Dispose();
				_listLuaListener.RemoveAt(index);
			}
		}

		/// <summary>
		/// A duplicate is found through UIClickListener.Equals on the callback, so the args from
		/// the first registration stay in use.
		/// </summary>
		public void AddClickListener(Action<object[]> callback, params object[] args)
		{
			int index = FindCSharpListener(callback);
			if(index == -1)
			{
				UIClickListener listener = new UIClickListener(callback, args);
				_listCsharpListener.Add(listener);
			}
		}

		public void RemoveClickListener(Action<object[]> callback)
		{
			int index = FindCSharpListener(callback);
			if(index != -1)
			{
				_listCsharpListener.RemoveAt(index);
			}
		}

		/// <summary>
		/// Linear scan returning the index of the first match, or -1 when none matches.
		/// </summary>
		private int FindLuaListener(LuaFunction callback, LuaTable callObject)
		{
			int length = _listLuaListener.Count;
			for(int i = 0; i < length; i++)
			{
				LuaListener listener = _listLuaListener[i];
				if(listener.Equals(callback, callObject))
				{
					return i;
				}
			}
			return -1;
		}

		private int FindCSharpListener(Action<object[]> callback)
		{
			int length = _listCsharpListener.Count;
			for(int i = 0; i < length; i++)
			{
				UIClickListener listener = _listCsharpListener[i];
				if(listener.Equals(callback))
				{
					return i;
				}
			}
			return -1;
		}
	}
}
