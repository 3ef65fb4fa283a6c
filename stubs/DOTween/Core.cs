// Replacement of DOTween (DG.Tweening.Core): the getter/setter delegates and the hidden driver that advances tweens.
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T newValue);

    /// <summary>Created on the first tween; steps every tween by Time.deltaTime each frame.</summary>
    internal sealed class TweenDriver : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Step(Time.deltaTime);
        }
    }
}
