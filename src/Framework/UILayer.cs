using UnityEngine;

namespace Framework
{
    /// <summary>
    /// UI 的一层：界面作为子节点挂在层下，后面的层显示在前面的层之上。
    /// </summary>
    public class UILayer : MonoBehaviour
    {
        /// <summary>
        /// 层的类型，按显示顺序从下到上
        /// </summary>
        public enum Type
        {
            Scene,
            Loading,
            Dialog,
        }

        /// <summary>
        /// By default the child keeps its local layout (the prefab's), not its world position.
        /// </summary>
        public void AddChild(Transform child, bool worldPositionStays = false)
        {
            child.SetParent(transform, worldPositionStays);
        }

        public void RemoveChild(Transform child)
        {
            if (child.parent == transform)
            {
                child.SetParent(null, false);
            }
        }
    }
}
