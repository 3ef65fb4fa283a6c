/*
 * Wraps the splash object from the context in a SplashLoadingView and stores it back on the
 * context, where later commands read it. Completes synchronously.
 */
using UnityEngine;
using Framework;

namespace ResUpdate
{
    public class ShowSplashCommand : Command
    {
        public ShowSplashCommand()
            : base()
        {
        }

        protected override void StartCommand()
        {
            var resUpdateContext = _context as ResUpdateContext;
            var splash = resUpdateContext.splash;
            var loadingView = new SplashLoadingView(splash);
            resUpdateContext.loadingView = loadingView;
            OnCompleted(Status.Success);
        }
    }
}
