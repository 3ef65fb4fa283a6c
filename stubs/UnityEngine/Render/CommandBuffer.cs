// Stand-in of the Unity engine (UnityEngine.Rendering): CommandBuffer recording its commands, CameraEvent, render targets.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum CameraEvent
    {
        AfterForwardAlpha,
        BeforeImageEffects
    }

    public enum BuiltinRenderTextureType
    {
        CameraTarget = 2
    }

    public struct RenderTargetIdentifier
    {
        readonly string _desc;

        RenderTargetIdentifier(string desc)
        {
            _desc = desc;
        }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(type.ToString());
        public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier("#" + nameID);
        public static implicit operator RenderTargetIdentifier(Texture tex) => new RenderTargetIdentifier(tex == null ? "null" : tex.name);

        public override string ToString() => _desc;
    }

    // Nothing is drawn: each call is recorded as a line in 'commands' (the stand-in's own view, for the host).
    public class CommandBuffer
    {
        readonly List<string> _commands = new List<string>();

        public string name { get; set; } = "";
        public IReadOnlyList<string> commands => _commands;

        public void Clear() => _commands.Clear();

        /// <summary>
        /// Release only empties the recorded commands here, just as Clear does, while in Unity it
        /// frees the native buffer.
        /// </summary>
        public void Release() => _commands.Clear();

        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter) =>
            _commands.Add($"GetTemporaryRT #{nameID} {width}x{height} depth {depthBuffer} {filter}");

        public void ReleaseTemporaryRT(int nameID) => _commands.Add($"ReleaseTemporaryRT #{nameID}");

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) => _commands.Add($"Blit {source} -> {dest}");

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat) =>
            _commands.Add($"Blit {source} -> {dest} with {(mat == null ? "null" : mat.name)}");

        public void SetGlobalTexture(string name, RenderTargetIdentifier value) => _commands.Add($"SetGlobalTexture {name} = {value}");
    }
}
