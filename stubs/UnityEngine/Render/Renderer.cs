// Stand-in of the Unity engine (UnityEngine): Renderer (draws nothing; keeps its sorting layer).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public int sortingLayerID { get; set; }
    }
}
