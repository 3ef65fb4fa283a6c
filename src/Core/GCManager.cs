/*
 * Frees memory on a schedule. After Init, it runs with a frame interval of 9000 (300 seconds at 30
 * frames per second), has the resource and Lua managers collect, then forces a .NET collection.
 * Dispose unregisters the tick.
 */
using System;
using Framework;
using LuaInterface;

namespace Core
{
    public class GCManager : Singleton<GCManager>
    {
        private const int GCFrameInterval = 9000;
        public void Init()
        {
            ScheduleManager.instance.AddFrameListener(GCFrameInterval, OnTick);
        }

        public override void Dispose()
        {
            ScheduleManager.instance.RemoveFrameListener(OnTick);
            base.Dispose();
        }

        public void GC()
        {
            ResManager.instance.GC();
            LuaManager.instance.GC();
            System.GC.Collect();
        }

        protected void OnTick(float deltaTime)
        {
            GC();
        }

    }
}
