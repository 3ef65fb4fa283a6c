/*
 * Groups the data and texture atlas names with the parsed data, armature and skin objects for one
 * armature build; both names start empty.
 */
using UnityEngine;

namespace DragonBones
{
    /// <summary>
    /// 构建骨架数据包
    /// </summary>
    public class BuildArmaturePackage
    {
        public string dataName = string.Empty;
        public string textureAtlasName = string.Empty;
        public DragonBonesData data;
        public ArmatureData armature;
        public SkinData skin;
    }
}
