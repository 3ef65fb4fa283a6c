/*
 * Shared state handed through the startup commands: the splash object, its loading view, and the
 * app, latest and local versions.
 */
using UnityEngine;

namespace ResUpdate
{
    public class ResUpdateContext
    {
        public GameObject splash;
        public SplashLoadingView loadingView;
        public Framework.Version appVersion;
        public Framework.Version latestVersion;
        public Framework.Version localVersion;

        public ResUpdateContext()
        {
        }
    }
}
