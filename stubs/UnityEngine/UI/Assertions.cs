// Stand-in of the Unity engine (UnityEngine.Assertions): the namespace only (GrayMaterials imports it, calls nothing).
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
