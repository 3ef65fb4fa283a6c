/*
 * Lets callers fetch Transforms by index from a list that is assigned through the component's
 * public field.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Framework
{
    public class TransformNode2Lua : MonoBehaviour
    {
        public System.Collections.Generic.List<Transform> TransformList;

        public Transform GetTransformByIndex(int index)
        {
            return TransformList[index];
        }
    }
}
