// Stand-in of the Unity engine (UnityEngine): RenderTexture with its temporary pool, RenderBuffer, formats.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

    public enum FilterMode { Bilinear }

    public struct RenderBuffer
    {
    }

    // Holds no pixels; a target that placeholders "render" into.
    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_Free = new List<RenderTexture>();

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public RenderBuffer colorBuffer => new RenderBuffer();
        public RenderBuffer depthBuffer => new RenderBuffer();

        // Reuses a released temporary of the same size, depth and format.
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            for (int i = 0; i < s_Free.Count; i++)
            {
                RenderTexture rt = s_Free[i];
                if (rt != null && rt.width == width && rt.height == height && rt.depth == depthBuffer && rt.format == format)
                {
                    s_Free.RemoveAt(i);
                    return rt;
                }
            }
            return new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer" };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            // Released textures stay in the pool until ResetPool, while Unity also destroys
            // temporaries that go unused for a few frames.
            if (temp != null && !s_Free.Contains(temp))
                s_Free.Add(temp);
        }

        internal static void ResetPool() => s_Free.Clear();
    }
}
