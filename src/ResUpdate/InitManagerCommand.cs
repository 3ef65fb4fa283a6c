/*
 * Initializes the Lua manager and then the GC manager, and completes synchronously with success.
 */
using Framework;
using Core;

namespace ResUpdate
{
    public class InitManagerCommand : Command
    {
        public InitManagerCommand()
            : base()
        {
        }

        protected override void StartCommand()
        {
            LuaManager.instance.Init();

            // 初始化 GCManager
            GCManager.instance.Init();
            OnCompleted(Status.Success);
        }
    }
}
