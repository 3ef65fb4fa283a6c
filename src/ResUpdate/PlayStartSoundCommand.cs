/*
 * Starts the startup sound and completes immediately, without waiting for playback to end.
 */
using Framework;

namespace ResUpdate
{
    public class PlayStartSoundCommand : Command
    {
        public PlayStartSoundCommand()
            : base()
        {
        }

        protected override void StartCommand()
        {
            AudioManager.instance.PlaySound("Assets/GalmeVia/Res/Audio/Common/MS001.mp3", false);
            OnCompleted(Status.Success);
        }
    }
}
