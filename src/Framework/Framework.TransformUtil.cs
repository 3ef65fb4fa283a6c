/*
 * Static helpers that set a transform's whole or partial world or local position, and that spread
 * a parent's children along z according to their y. The partial setters read the current position,
 * change only the given components and write it back. This step is needed because position and
 * localPosition return copies of a Vector3 struct.
 */
using UnityEngine;

namespace Framework
{
    public class TransformUtil
    {
        /// <summary>
        /// 设置坐标
        /// </summary>
        public static void SetPositioin(Transform transform, float x, float y, float z)
        {
            // Vector3 is a struct, so this is a copy, and all three components are overwritten.
            // The starting value of Global.Vec3 therefore does not affect the result.
            Vector3 pos = Global.Vec3;
            pos.x = x;
            pos.y = y;
            pos.z = z;

            transform.position = pos;
        }
        
        /// <summary>
        /// 设置相对于父节点坐标
        /// </summary>
        public static void SetLocalPositioin(Transform transform, float x, float y, float z)
        {
            Vector3 pos = Global.Vec3;
            pos.x = x;
            pos.y = y;
            pos.z = z;

            transform.localPosition = pos;
        }

        /// <summary>
        /// 设置坐标x,y
        /// </summary>
        public static void SetPositionXY(Transform transform, float x, float y)
        {
            // Assigning to transform.position.x directly would only change a temporary copy, so
            // the whole vector is written back.
            Vector3 pos = transform.position;
            pos.x = x;
            pos.y = y;

            transform.position = pos;
        }

        /// <summary>
        /// 设置相对于父节点坐标x,y
        /// </summary>
        public static void SetLocalPositionXY(Transform transform, float x, float y)
        {
            Vector3 pos = transform.localPosition;
            pos.x = x;
            pos.y = y;

            transform.localPosition = pos;
        }

        /// <summary>
        /// 设置坐标Z
        /// </summary>
        public static void SetPositionZ(Transform transform, float z)
        {
            Vector3 pos = transform.position;
            pos.z = z;

            transform.position = pos;
        }

        /// <summary>
        /// 设置相对于父节点坐标z
        /// </summary>
        public static void SetLocalPositionZ(Transform transform, float z)
        {
            Vector3 pos = transform.localPosition;
            pos.z = z;

            transform.localPosition = pos;
        }

        /// <summary>
        /// 按y沿z重排
        /// </summary>
        public static void ReorderPositionZByY(Transform transform, float minZ, float maxZ)
        {
            // Sorts the direct children by local y, highest first, then gives them z values from
            // minZ in steps of (maxZ - minZ) / childCount. For example, with 4 children, minZ 0
            // and maxZ 8, the step is 2, so z becomes 0, 2, 4 and 6 from the highest y down, and
            // maxZ itself is never reached. Only z changes; the children's hierarchy order stays
            // the same.
            int childCount = transform.childCount;
            Transform[] childArr = new Transform[childCount];
            for (int i = 0; i < childCount; ++i)
            {
                childArr[i] = transform.GetChild(i);
            }

            for (int i = 0; i < childCount; ++i)
            {
                Transform child1 = childArr[i];
                for (int j = i; j < childCount; ++j)
                {
                    Transform child2 = childArr[j];
                    // For each slot i, any later child with a greater y is swapped in, so the slot
                    // ends up holding the highest remaining y.
                    if (child2.localPosition.y > child1.localPosition.y)
                    {
                        childArr[i] = child2;
                        childArr[j] = child1;
                        child1 = child2;
                    }
                }
            }
            // With no children, this divides by zero, but the loop below does not run.
            float offsetZ = (maxZ - minZ) / childCount;
            float z = minZ;
            for (int i = 0; i < childCount; ++i)
            {
                Transform node = childArr[i];
                Vector3 pos = node.localPosition;
                pos.z = z + offsetZ * i;
                node.localPosition = pos;
            }
        }
    }

}
