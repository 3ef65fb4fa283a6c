// Stand-in of the Unity engine (UnityEngine): Camera (projection, command buffers, target buffers), RectTransformUtility.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode
    {
        Depth = 1,
    }

    public class Camera : Behaviour
    {
        readonly Dictionary<CameraEvent, List<CommandBuffer>> _buffers = new Dictionary<CameraEvent, List<CommandBuffer>>();

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost._objects)
                {
                    if (!go._destroyed && go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled)
                            return cam;
                    }
                }
                return null;
            }
        }

        public float aspect => (float)Screen.width / Screen.height;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public DepthTextureMode depthTextureMode { get; set; }

        // Camera space: x right, y up, z forward from the camera's position (cameras are not rotated);
        // a perspective camera has a 60 degree field of view.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = position - transform.position;
            float halfH = orthographic ? orthographicSize : v.z * (float)Math.Tan(Math.PI / 6);
            float halfW = halfH * aspect;
            float nx = halfW != 0 ? v.x / halfW : 0, ny = halfH != 0 ? v.y / halfH : 0;
            return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, v.z);
        }

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (!_buffers.TryGetValue(evt, out List<CommandBuffer> list))
                _buffers[evt] = list = new List<CommandBuffer>();
            list.Add(buffer);
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (_buffers.TryGetValue(evt, out List<CommandBuffer> list))
                list.Remove(buffer);
        }

        public CommandBuffer[] GetCommandBuffers(CameraEvent evt) =>
            _buffers.TryGetValue(evt, out List<CommandBuffer> list) ? list.ToArray() : new CommandBuffer[0];

        public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer)
        {
        }

        // null: the camera renders to the screen again.
        public RenderTexture targetTexture { get; set; }
    }

    public static class RectTransformUtility
    {
        // A canvas fills the screen: the screen point is placed in the topmost RectTransform's rect, then carried
        // into 'rect' (the camera's projection of the canvas is the identity on screen).
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null)
                return false;
            RectTransform root = rect;
            for (Transform t = rect.parent; t != null; t = t.parent)
            {
                if (t is RectTransform r)
                    root = r;
            }
            Rect rr = root.rect;
            var inRoot = new Vector3(rr.x + rr.width * screenPoint.x / Screen.width, rr.y + rr.height * screenPoint.y / Screen.height, 0);
            localPoint = rect.InverseTransformPoint(root.TransformPoint(inRoot));
            return true;
        }
    }
}
