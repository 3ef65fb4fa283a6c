/*
 * Completes only after the splash progress bar has finished animating: at once if it is idle,
 * otherwise when the view raises EventProgressCompleted.
 */
using UnityEngine;
using Framework;

namespace ResUpdate
{
    public class CloseSplashCommand : Command
    {
        public CloseSplashCommand()
            : base()
        {
        }

        protected override void StartCommand()
        {
            var resUpdateContext = _context as ResUpdateContext;
            var loadingView = resUpdateContext.loadingView;
            Debug.Log(loadingView.IsProgressing());
            if (loadingView.IsProgressing())
            {
                loadingView.EventProgressCompleted += OnProgressCompleted;
            }
            else
            {
                OnProgressCompleted();
            }
        }

        private void OnProgressCompleted()
        {
            Debug.Log("OnProgressCompleted");
            var resUpdateContext = _context as ResUpdateContext;
            var loadingView = resUpdateContext.loadingView;
            // Unsubscribes so that a later progress completion cannot finish this command a second
            // time.
            loadingView.EventProgressCompleted -= OnProgressCompleted;
            OnCompleted(Status.Success);
        }
    }
}
