/*
 * Loads config.txt and channel.txt in parallel and decodes each into Core.Config. It succeeds once
 * both callbacks have run; the counter set in StartCommand tracks how many are still pending.
 */
using Framework;

namespace ResUpdate
{
    public class InitConfigCommand : Command
    {
        private string _urlConfig;
        private string _urlChannelConfig;

        private int _semaphore;

        public InitConfigCommand()
            : base()
        {
        }

        protected override void StartCommand()
        {
            // Set before issuing either load, so a callback that fires synchronously still sees
            // the right count.
            _semaphore = 2;
            _urlConfig = FileUtil.GetFileUrl("config.txt");
            _urlChannelConfig = FileUtil.GetFileUrl("channel.txt");
            ResManager.instance.Load(_urlConfig, ResLoadType.WWW, OnConfigLoaded);
            ResManager.instance.Load(_urlChannelConfig, ResLoadType.WWW, OnChannelConfigLoaded);
        }

        private void OnConfigLoaded(YResource resource)
        {
            Core.Config.Decode(resource.GetText());
            CheckComplete();
        }

        private void OnChannelConfigLoaded(YResource resource)
        {
            Core.Config.DecodeChannel(resource.GetText());
            CheckComplete();
        }

        private void CheckComplete()
        {
            --_semaphore;
            if (_semaphore <= 0)
            {
                OnCompleted(Status.Success);
            }
        }
    }
}
