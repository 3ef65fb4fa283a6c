// Plain stand-in of the DragonBones runtime: its data types and the uGUI display (no skeleton data is parsed).
using UnityEngine.UI;

namespace DragonBones
{
    public class DragonBonesData
    {
    }

    public class ArmatureData
    {
    }

    public class SkinData
    {
    }

    public class Rectangle
    {
    }

    /// <summary>Data a resource registered with the factory; the stand-in's factory holds none, so removal does nothing.</summary>
    public class UnityDragonBonesData
    {
        public void RemoveFromFactory(bool disposeData)
        {
        }
    }

    /// <summary>A slot's image on a uGUI canvas: a Graphic with a material.</summary>
    public class UnityUGUIDisplay : Graphic
    {
    }
}
