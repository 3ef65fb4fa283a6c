// Plain stand-in of the DragonBones runtime: an armature component playing a blank placeholder animation.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public class EventObject
    {
        public const string LOOP_COMPLETE = "loopComplete";
    }

    /// <summary>The placeholder animation: one loop every FramesPerLoop frames, for ever (it never completes).</summary>
    public class Animation
    {
        public const int FramesPerLoop = 30;

        /// <summary>
        /// Always false in this stub, unlike DragonBones, where it turns true once the animation
        /// has played all its times.
        /// </summary>
        public bool isCompleted { get; }
    }

    public class UnityArmatureComponent : MonoBehaviour
    {
        private readonly Animation _animation = new Animation();
        private readonly Dictionary<string, List<Action<string, EventObject>>> _listeners = new Dictionary<string, List<Action<string, EventObject>>>();
        private int _frame;

        public Animation animation
        {
            get { return _animation; }
        }

        public void AddEventListener(string type, Action<string, EventObject> listener)
        {
            if (!_listeners.TryGetValue(type, out var list))
            {
                _listeners[type] = list = new List<Action<string, EventObject>>();
            }
            list.Add(listener);
        }

        public void RemoveEventListener(string type, Action<string, EventObject> listener)
        {
            if (_listeners.TryGetValue(type, out var list))
            {
                list.Remove(listener);
            }
        }

        // Plays from its first frame; each loop end sends LOOP_COMPLETE.
        private void Update()
        {
            if (++_frame % Animation.FramesPerLoop == 0)
            {
                Dispatch(EventObject.LOOP_COMPLETE);
            }
        }

        private void Dispatch(string type)
        {
            if (_listeners.TryGetValue(type, out var list))
            {
                var eventObject = new EventObject();
                foreach (var listener in list.ToArray())
                {
                    listener(type, eventObject);
                }
            }
        }
    }
}
