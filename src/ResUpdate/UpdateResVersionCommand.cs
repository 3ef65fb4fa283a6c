/*
 * Downloads and unpacks the resource patches the local install lacks. The pending patches are the
 * entries in the latest version's listResVersion beyond the local version's count. Their sizes are
 * summed for a prompt, which is forced if any entry has forceUpdate set. Once accepted, patches
 * are fetched one at a time in list order and unzipped into the local path. A per-frame tick polls
 * the unzipper before starting the next patch. After the last patch, the latest version is saved
 * as the local version.txt. Declining, or having nothing to fetch, completes the command once the
 * progress bar settles.
 */
using UnityEngine;
using Framework;

namespace ResUpdate
{
    public class UpdateResVersionCommand : Command
    {
        /// <summary>
        /// Byte thresholds for the size text: below 1024 shows bytes, below 1024 KB shows KB, and
        /// anything larger shows MB.
        /// </summary>
        private static readonly float OneKb = 1024;
        private static readonly float OneMb = 1048576;

        private SplashLoadingView _loadingView;

        private Framework.Version _latestVersion;
        private Framework.Version _localVersion;
        private Framework.Version _appVersion;
        /// <summary>
        /// Index, within the latest list, of the patch being fetched. It starts at the local count
        /// and advances only after an unzip finishes.
        /// </summary>
        private int _resVersionIndex;
        private string _urlResVersion;
        private int _localResVersionCount;
        private int _latestResVersionCount;
        private int _versionCount;
        private float _totalSize;

        private DirectoryUnzipper _unzipper;

        public UpdateResVersionCommand()
            : base()
        {
        }

        protected override void StartCommand()
        {
            var resUpdateContext = _context as ResUpdateContext;
            _loadingView = resUpdateContext.loadingView;
            _latestVersion = resUpdateContext.latestVersion;
            _localVersion = resUpdateContext.localVersion;
            _appVersion = resUpdateContext.appVersion;

            _localResVersionCount = _localVersion.listResVersion.Count;
            _latestResVersionCount = _latestVersion.listResVersion.Count;

            if (_localResVersionCount < _latestResVersionCount)
            {
                // Example: the local list has 2 entries and the latest has 5, so the patches at
                // indexes 2, 3 and 4 are pending and _versionCount is 3.
                _resVersionIndex = _localResVersionCount;
                _versionCount = _latestResVersionCount - _localResVersionCount;

                _loadingView.Reset();
                _loadingView.SetProgress(0, 100);
                bool forceUpdate = false;
                long totalSize = 0;
                for (int i = _resVersionIndex; i < _latestResVersionCount; ++i)
                {
                    var resVersion = _latestVersion.listResVersion[i];
                    if (resVersion.forceUpdate)
                    {
                        forceUpdate = true;
                    }

                    totalSize += resVersion.size;
                }

                _totalSize = totalSize;

                // 如果需要强制更新，则不弹出选择更新
                if (forceUpdate)
                {
                    ShowForceUpdateView();
                }
                else
                {
                    ShowSelectUpdateView();
                }
            }
            else
            {
                // Nothing to fetch: the bar animates to 2/3 and the command completes when it gets
                // there.
                _loadingView.SetProgress(2, 3);
                _loadingView.EventProgressCompleted += CompleteResUpdate;
            }
        }

        private void ShowForceUpdateView()
        {
            var view = new ResUpdateConfirmView();
            var sizeText = GetSizeFormatString();
            view.Show("资源更新", string.Format("您当前的版本过低，必须进行资源更新，大约需要{0}流量。建议在wifi环境下更新，点击“确认”开始进行更新", sizeText), "确认", StartLoadResVersion);
        }

        private void ShowSelectUpdateView()
        {
            var view = new ResUpdateSelectView();
            var sizeText = GetSizeFormatString();
            // Cancel completes the command without downloading and leaves the local version.txt
            // unchanged.
            view.Show("资源更新", string.Format("有新资源更新，大约需要{0}流量。建议在wifi环境下更新，点击“确认”进行更新。", sizeText), "确认", "取消", StartLoadResVersion, CompleteResUpdate);
        }

        private string GetSizeFormatString()
        {
            if (_totalSize < OneKb)
            {
                // Example: 1536 bytes gives 1.5KB and 3670016 bytes gives 3.5MB, rounded to one
                // decimal with halves rounded away from zero.
                return string.Format("{0}B", _totalSize);
            }
            else if (_totalSize < OneMb)
            {
                return string.Format("{0}KB", System.Math.Round(_totalSize / OneKb, 1, System.MidpointRounding.AwayFromZero));
            }
            else
            {
                return string.Format("{0}MB", System.Math.Round(_totalSize / OneMb, 1, System.MidpointRounding.AwayFromZero));
            }
        }

        private void StartLoadResVersion()
        {
            // The tick stays registered across all patches and is removed only in
            // OnAllResVersionUpdate.
            ScheduleManager.instance.AddFrameListener(1, OnTick);
            LoadNextResVersion();
        }

        private void LoadNextResVersion()
        {
            // Downloads take up 0 to 66 of the bar's 100. With three pending patches, the first
            // shows 22, the second 44 and the third 66.
            var percent = (float)(_resVersionIndex + 1 - _localResVersionCount) / _versionCount;
            _loadingView.SetProgress(Mathf.FloorToInt(percent * 66), 100);

            var resVersion = _latestVersion.listResVersion[_resVersionIndex];
            _urlResVersion = string.Format("{0}/{1}", _latestVersion.resUrl, resVersion.url);
            ResManager.instance.Load(_urlResVersion, ResLoadType.WWW, OnResVersionLoaded);
        }

        private void OnResVersionLoaded(YResource resource)
        {
            if (resource.error == null)
            {
                _unzipper = new DirectoryUnzipper(resource.GetBytes(), FileConfig.LocalPath + "/");
                _unzipper.Start();
            }
            else
            {
                var view = new ResUpdateSelectView();
                // On a failed download, "continue" calls LoadNextResVersion with the same index,
                // which retries that patch; the other button quits the app.
                view.Show("资源更新", "网络异常，请确保网络正常，在点击“继续”进行更新", "继续", "退出应用", LoadNextResVersion, QuitApp);
            }
        }

        private void OnTick(float deltaTime)
        {
            // Unzipping runs outside this call. Polling isDone each frame makes sure the next
            // patch starts only after the previous one has been fully written.
            if (_unzipper != null && _unzipper.isDone)
            {
                _unzipper = null;

                ++_resVersionIndex;
                if (_resVersionIndex >= _latestResVersionCount)
                {
                    OnAllResVersionUpdate();
                }
                else
                {
                    LoadNextResVersion();
                }
            }
        }

        private void OnAllResVersionUpdate()
        {
            ScheduleManager.instance.RemoveFrameListener(OnTick);

            // 修改版本号
            FileUtil.SaveFile(FileConfig.LocalPath + "/version.txt", _latestVersion.Encode());
            // Waits for the bar to reach its last target before completing.
            if (_loadingView.IsProgressing())
            {
                _loadingView.EventProgressCompleted += CompleteResUpdate;
            }
            else
            {
                CompleteResUpdate();
            }
        }

        private void CompleteResUpdate()
        {
            OnCompleted(Status.Success);
        }

        private void QuitApp()
        {
            Application.Quit();
        }
    }
}
