/*
 * Pulses a GameObject between 1.1 times and 1.0 times the scale it had at Awake, taking 0.4
 * seconds for each leg. It does this by chaining DOScale tweens, where each tween's completion
 * starts the next. Enabling the component starts the loop, and disabling or destroying it kills
 * the running tween and restores the original scale. Awake runs before the first OnEnable, so the
 * source scale is captured before the first leg starts.
 */
using UnityEngine;

using DG.Tweening;

namespace Framework
{
    /// <summary>
    /// 对象缩放特效控制
    /// 放大-》缩小-》缩放-》。。。
    /// </summary>
    public class GameObjectScaleEffect : MonoBehaviour
    {
        /// <summary>
        /// 放大因子
        /// </summary>
        private const float LargerScaleFactor = 1.1f;

        /// <summary>
        /// 缩小因子
        /// </summary>
        private const float SmallerScaleFactor = 1.0f;

        /// <summary>
        /// 缩放时间
        /// </summary>
        private const float ScaleDuration = 0.4f;

        /// <summary>
        /// Captured once in Awake. Scale changes made by other code after that are overwritten
        /// whenever the pulse stops.
        /// </summary>
        private Vector3 _sourceScale = default(Vector3); //对象的原始大小
        private Vector3 _targetScale = default(Vector3); //对象的目标大小

        /// <summary>
        /// Always holds the leg that is currently running. Null means no pulse, which StartScale
        /// checks so that a second chain is never started.
        /// </summary>
        private Tween _tween; //执行对象缩放的补间动画

        void Awake()
        {
            _sourceScale = transform.localScale;
        }

        void OnDestroy()
        {
            StopScale();
        }

        void OnEnable()
        {
            StartScale();
        }

        void OnDisable()
        {
            StopScale();
        }

        private void StartScale()
        {
            if (_tween == null)
            {
                Larger();
            }
        }

        /// <summary>
        /// Only restores the scale when a tween was running; calling it again does nothing.
        /// </summary>
        private void StopScale()
        {
            if (_tween != null)
            {
                _tween.Kill();
                _tween = null;
                transform.localScale = _sourceScale;
            }
        }

        private void Larger()
        {
            // For example, a source scale of (2,2,2) gives a target of (2.2,2.2,2.2).
            _targetScale = _sourceScale * LargerScaleFactor;
            _tween = transform.DOScale(_targetScale, ScaleDuration);
            _tween.onComplete = Smaller;
        }

        private void Smaller()
        {
            // With a factor of 1.0, this leg returns exactly to the source scale before Larger
            // runs again.
            _targetScale = _sourceScale * SmallerScaleFactor;
            _tween = transform.DOScale(_targetScale, ScaleDuration);
            _tween.onComplete = Larger;
        }
    }
}
