/*
 * Completes when the splash armature's animation has ended: at once if it is already complete,
 * otherwise on its next loopComplete event or after a 60-frame timeout, whichever comes first.
 */
using UnityEngine;
using Framework;
using DragonBones;

namespace ResUpdate
{
    public class WaitForSplashAnimEndCommand : Command
    {
        private int delayFrame = 60;

        protected override void StartCommand()
        {
            var resUpdateContext = _context as ResUpdateContext;
            var loadingView = resUpdateContext.loadingView;
            if (loadingView.armatureComponent.animation.isCompleted)
            {
                OnAnimEnd(null, null);
            }
            else
            {
                loadingView.armatureComponent.AddEventListener("loopComplete", OnAnimEnd);

                // 如果动画花费的时间太长，强制进入游戏
                ScheduleManager.instance.AddFrameListener(delayFrame, OnTimeOut, 1);
            }
        }

        private void OnTimeOut(float deltaTime)
        {
            OnAnimEnd(null, null);
        }

        private void OnAnimEnd(string animation, EventObject eventObject)
        {
            // Both the timeout and the event listener are removed here, so the other one cannot
            // complete the command a second time.
            ScheduleManager.instance.RemoveFrameListener(OnTimeOut);
            (_context as ResUpdateContext).loadingView.armatureComponent.RemoveEventListener("loopComplete", OnAnimEnd);
            OnCompleted(Status.Success);
        }
    }
}
