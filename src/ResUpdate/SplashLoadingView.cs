/*
 * Drives the splash screen's progress bar, percentage text and version label. A target fraction is
 * either set directly or summed from registered IResLoaderProgress sources. A per-frame
 * ScheduleManager listener then moves the displayed fraction toward that target by a fixed step.
 * When the display catches up, the listener is removed and EventProgressCompleted is raised.
 * IsProgressing reports whether the listener is active, so commands can decide whether to wait for
 * the event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Framework;
using System;
using DragonBones;

namespace ResUpdate
{
    public class SplashLoadingView
    {
        /// <summary>
        /// Fraction added per tick. Climbing from 0 to 2/3 takes 34 ticks, plus one more tick to
        /// detect the end and raise the event.
        /// </summary>
        private const float AddPercentPerFrame = 0.02f;

        private GameObject _gameObject;
        private UnityEngine.Transform _transform;
        private Image _imgProgress;
        private Text _txtProgress;
        private Text _txtVersion;

        private float _percent;
        private float _toPercent;
        private int _current;
        private int _total;
        /// <summary>
        /// True exactly while OnTick is registered. StartTick and StopTick check it, so the
        /// listener is never added or removed twice.
        /// </summary>
        private bool _isProgressing;

        private List<IResLoaderProgress> _listLoaderProgress;
        private UnityArmatureComponent _armatureComponent;

        public SplashLoadingView(GameObject gameObject)
        {
            _gameObject = gameObject;
            _transform = gameObject.transform;
            _imgProgress = _transform.Find("Img_Progress").GetComponent<Image>();
            _txtProgress = _transform.Find("Txt_Progress").GetComponent<Text>();
            _txtVersion = _transform.Find("Txt_Version").GetComponent<Text>();
            _armatureComponent = _transform.Find("startdh_1").GetComponent<UnityArmatureComponent>();
            _listLoaderProgress = new List<IResLoaderProgress>();

            _percent = 0;
            UpdateProgress();
        }

        public event Action EventProgressCompleted;

        public UnityArmatureComponent armatureComponent
        {
            get { return _armatureComponent; }
        }

        public void SetVersion(string version)
        {
            _txtVersion.text = "v " + version;
        }

        public bool IsProgressing()
        {
            return _isProgressing;
        }

        /// <summary>
        /// Sets the target fraction; for example, (2, 3) gives about 0.667. Total must be nonzero,
        /// which the loader helpers check before calling. The displayed value is kept, so a target
        /// below it just ends the animation on the next tick.
        /// </summary>
        public void SetProgress(int current, int total)
        {
            _current = current;
            _total = total;
            _toPercent = (float)_current / (float)_total;
            StartTick();
        }

        /// <summary>
        /// Returns the bar to 0 and stops animating without raising EventProgressCompleted.
        /// </summary>
        public void Reset()
        {
            _current = 0;
            _total = 1;
            _percent = 0;
            StopTick();
            UpdateProgress();
        }

        public void AddLoaderProgress(IResLoaderProgress loaderProgress)
        {
            _listLoaderProgress.Add(loaderProgress);
            int current;
            int total;
            CalcLoaderProgressTotalProgress(out current, out total);
            // With no loaders, or only loaders reporting zero totals, the current target is left
            // unchanged.
            if (total > 0)
            {
                SetProgress(current, total);
            }
        }

        public void RemoveLoaderProgress(IResLoaderProgress loaderProgress)
        {
            _listLoaderProgress.Remove(loaderProgress);
            int current;
            int total;
            CalcLoaderProgressTotalProgress(out current, out total);
            if (total > 0)
            {
                SetProgress(current, total);
            }
        }

        public void ClearLoaderProgress()
        {
            // Leaves the target and the bar as they are; only later Add or Remove calls recompute
            // them.
            _listLoaderProgress.Clear();
        }

        private void UpdateProgress()
        {
            _imgProgress.fillAmount = _percent;
            // Floors the percentage, so 0.666 shows as 66%.
            _txtProgress.text = Math.Floor(100 * _percent) + "%";
        }

        private void StartTick()
        {
            if (!_isProgressing)
            {
                _isProgressing = true;
                ScheduleManager.instance.AddFrameListener(1, OnTick);
            }
        }

        private void StopTick()
        {
            if (_isProgressing)
            {
                _isProgressing = false;
                ScheduleManager.instance.RemoveFrameListener(OnTick);
            }
        }

        private void OnTick(float deltaTime)
        {
            // The listener is removed before the event fires, so a handler that calls SetProgress
            // starts a fresh animation.
            if (_percent >= _toPercent)
            {
                StopTick();
                OnProgressCompleted();
            }
            else
            {
                OnProgressTick();
            }
        }

        private void OnProgressCompleted()
        {
            if (EventProgressCompleted != null)
            {
                EventProgressCompleted();
            }
        }

        private void OnProgressTick()
        {
            if (_percent < _toPercent)
            {
                _percent += AddPercentPerFrame;
                if (_percent > _toPercent)
                {
                    _percent = _toPercent;
                }

                UpdateProgress();
            }
        }

        /// <summary>
        /// Sums over all loaders; for example, 3 of 10 and 5 of 10 give 8 of 20, which is 40%.
        /// </summary>
        private void CalcLoaderProgressTotalProgress(out int current, out int total)
        {
            current = 0;
            total = 0;
            int tmpCurrent;
            int tmpTotal;
            for (int i = 0; i < _listLoaderProgress.Count; ++i)
            {
                var loaderProgress = _listLoaderProgress[i];
                loaderProgress.GetProgress(out tmpCurrent, out tmpTotal);
                current += tmpCurrent;
                total += tmpTotal;
            }
        }
    }
}
