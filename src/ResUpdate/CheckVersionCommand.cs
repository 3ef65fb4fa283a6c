/*
 * Decides at startup whether the installed app must or may be replaced, and which version records
 * later steps use. StartCommand fetches the remote version file and the version.txt bundled with
 * the app in parallel. The remote fetch is skipped when offline. A counter lets only the second
 * callback run CheckVersion. If the two versions differ, a forced or optional download dialog is
 * shown. When they match, or the user declines the optional download, the cached local version.txt
 * is read and any stale cache is cleared. The three versions are then written to the shared
 * ResUpdateContext and the command succeeds.
 */
using UnityEngine;
using Framework;

namespace ResUpdate
{
    public class CheckVersionCommand : Command
    {
        private SplashLoadingView _loadingView;

        private string _urlVersion;
        private string _urlLocalVersion;
        private string _urlAppVersion;

        private Version _latestVersion;
        private Version _localVersion;
        private Version _appVersion;

        /// <summary>
        /// Number of version loads still outstanding. CheckVersion acts only when it falls to zero,
        /// so it must be reset to 2 before either load starts.
        /// </summary>
        private int _semaphore;

        public CheckVersionCommand()
            : base()
        {
        }

        protected override void StartCommand()
        {
            var resUpdateContext = _context as ResUpdateContext;
            _semaphore = 2;
            _loadingView = resUpdateContext.loadingView;
            // When offline, LoadLatestVersion runs its callback synchronously, so the counter
            // drops to 1 before the app version load is even requested.
            LoadLatestVersion();
            LoadAppVersion();
        }

        private void LoadLatestVersion()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                OnLatestVersionLoaded(null);
                return;
            }

            _urlVersion = Core.Config.UrlVersion;
            ResManager.instance.Load(_urlVersion, ResLoadType.WWW, OnLatestVersionLoaded);
        }

        private void OnLatestVersionLoaded(YResource resource)
        {
            _urlVersion = null;
            // A missing or failed remote file leaves _latestVersion null, which CheckVersion
            // handles by falling back to the app version.
            if (resource != null && resource.error == null)
            {
                _latestVersion = new Version();
                _latestVersion.Decode(resource.GetText());
                if (!string.IsNullOrEmpty(_latestVersion.appUrl))
                {
                    // The remote record's appUrl replaces the link that JumpToDownloadApp opens.
                    Core.Config.UrlAppDownload = _latestVersion.appUrl;
                }
            }

            CheckVersion();
        }

        private void LoadAppVersion()
        {
            _urlAppVersion = FileUtil.GetAppFileUrl("version.txt");
            ResManager.instance.Load(_urlAppVersion, ResLoadType.WWW, OnAppVersionLoaded);
        }

        private void OnAppVersionLoaded(YResource resource)
        {
            _appVersion = new Version();
            _appVersion.Decode(resource.GetText());
            CheckVersion();
        }

        private void CheckVersion()
        {
            --_semaphore;
            if (_semaphore <= 0)
            {
                // With the app version used as latest, the comparison below finds the versions
                // equal, so no download prompt appears.
                if (_latestVersion == null)
                {
                    _latestVersion = _appVersion;
                    if (!string.IsNullOrEmpty(_appVersion.appUrl))
                    {
                        Core.Config.UrlAppDownload = _appVersion.appUrl;
                    }
                }

                // Only an exact string mismatch leads to a prompt. forceUpdate on the latest
                // record forces it. Otherwise a non-empty foreceVersion is passed with the app
                // version to Version.CompareVersion, and a true result also forces it. For
                // example, with forceUpdate false and foreceVersion empty, the optional dialog is
                // shown.
                if (_appVersion.version != _latestVersion.version)
                {
                    if (_latestVersion.forceUpdate)
                    {
                        ShowForceDownloadNewVersionTips();
                    }
                    else if (!string.IsNullOrEmpty(_latestVersion.foreceVersion))
                    {
                        if (Version.CompareVersion(_latestVersion.foreceVersion, _appVersion.version))
                        {
                            ShowForceDownloadNewVersionTips();
                        }
                        else
                        {
                            ShowSelectDownloadNewVersionTips();
                        }
                    }
                    else
                    {
                        ShowSelectDownloadNewVersionTips();
                    }
                }
                else
                {
                    LoadLocalVersion();
                }
            }
        }

        private void LoadLocalVersion()
        {
            _urlLocalVersion = FileUtil.GetLocalFileUrl("version.txt");
            ResManager.instance.Load(_urlLocalVersion, ResLoadType.WWW, OnLocalVersionLoaded);
        }

        private void OnLocalVersionLoaded(YResource resource)
        {
            // If the cached version.txt cannot be loaded, the app version is assumed, so the
            // cache-clearing branch below is skipped.
            if (resource.error != null)
            {
                _localVersion = _appVersion;
            }
            else
            {
                _localVersion = new Version();
                _localVersion.Decode(resource.GetText());
            }

            // 如果本地文件所对应的版本与当前app版本不一致，则清除本地缓存
            if (_appVersion.version != _localVersion.version)
            {
                // Removes the cached base resources, program files and version.txt, then resets
                // the local version to the app version so that UpdateResVersionCommand counts
                // pending resource versions from the app's own list.
                FileUtil.DeleteDirectory(FileConfig.LocalResPath + "/base");
                FileUtil.DeleteDirectory(FileConfig.LocalProgramPath);
                FileUtil.DeleteFile(FileConfig.LocalPath + "/version.txt");
                _localVersion = _appVersion;
            }

            _loadingView.SetVersion(_localVersion.version);
            var resUpdateContext = _context as ResUpdateContext;
            resUpdateContext.latestVersion = _latestVersion;
            resUpdateContext.appVersion = _appVersion;
            resUpdateContext.localVersion = _localVersion;
            // This is the app version whenever the remote file was missing or the user chose to
            // continue without downloading.
            Core.Config.Version = _latestVersion.version;

            OnVersionProgressCompleted();
        }

        private void OnVersionProgressCompleted()
        {
            OnCompleted(Status.Success);
        }

        private void ShowForceDownloadNewVersionTips()
        {
            var view = new ResUpdateConfirmView();
            // Its only button opens the download page and closes the dialog without completing the
            // command, so startup goes no further along this path.
            view.Show("资源更新", "全新版本已经发布，请更新后再体验内容。\n点击确认按钮，进行下一步。", "前往下载", JumpToDownloadApp);
        }

        private void ShowSelectDownloadNewVersionTips()
        {
            var view = new ResUpdateSelectView();
            view.Show("资源更新", "全新版本已经发布，请更新后再体验内容。\n点击确认按钮，进行下一步。", "前往下载", "继续", JumpToDownloadApp, ContinousWithAppVersion);
        }

        private void JumpToDownloadApp()
        {
            Application.OpenURL(Core.Config.UrlAppDownload);
        }

        private void ContinousWithAppVersion()
        {
            // Treats the installed version as latest, so resource updates are then worked out
            // against the app's own resource version list.
            _latestVersion = _appVersion;
            LoadLocalVersion();
        }
    }
}
