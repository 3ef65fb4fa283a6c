using UnityEngine.Video;

namespace Framework
{
    /// <summary>
    /// 视频的渲染方式：Init 收到 Play 的附加参数，Play 在 Prepare 前设置渲染目标，Stop 撤销，
    /// OnPrepared 在第一帧画出后调用。
    /// </summary>
    public interface IYVideoRenderMode
    {
        void Init(params object[] args);
        void Play(VideoPlayer videoPlayer);
        void Stop(VideoPlayer videoPlayer);
        void OnPrepared(VideoPlayer videoPlayer);
    }
}
