namespace Framework
{
    /// <summary>
    /// 视频渲染方式，见 YVideoRenderModeFactory
    /// </summary>
    public enum YVideoRenderMode
    {
        Overlay,        // 全屏，画在摄像机近平面
        SceneMovie,     // 画在场景层的 RawImage 上
        RenderTexture,  // 画到给定的 RenderTexture
        Material,       // 画到材质的 mainTexture
    }
}
