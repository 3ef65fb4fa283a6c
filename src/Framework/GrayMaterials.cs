/*
 * Hands out shared gray copies of materials, one per base material, with a use count. Add returns
 * the copy and raises its count, Remove lowers the count and destroys the copy at zero, and Clear
 * destroys every copy. All callers share one static list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

namespace Framework
{
    public class GrayMaterials
    {
        /// <summary>
        /// count is the number of Add calls for this base material that no Remove has matched yet.
        /// </summary>
        class MatEntry
        {
            public Material baseMat;
            public Material customMat;
            public int count;
        }

        private static List<MatEntry> list = new List<MatEntry>();

        public static Material Add(Material baseMaterial)
        {
            // A material without _UseGray comes back unchanged, and a later Remove of it finds no
            // entry and does nothing.
            if (baseMaterial == null || !baseMaterial.HasProperty("_UseGray"))
            {
                return baseMaterial;
            }
            for (int i = 0; i < list.Count; ++i)
            {
                MatEntry e = list[i];
                if (e.baseMat == baseMaterial)
                {
                    e.count++;
                    return e.customMat;
                }
            }

            MatEntry m = new MatEntry();
            m.baseMat = baseMaterial;
            // Enabling the keyword on a copy leaves the base material and its other users
            // unchanged.
            m.customMat = new Material(baseMaterial);
            m.count = 1;
            list.Add(m);
            m.customMat.EnableKeyword("UNITY_UI_GRAY");
            return m.customMat;
        }

        public static void Remove(Material customMaterial)
        {
            if (customMaterial == null)
            {
                return;
            }
            for (int i = 0; i < list.Count; ++i)
            {
                MatEntry e = list[i];
                if (e.customMat == customMaterial)
                {
                    e.count--;
                    // Only the last Remove for a copy destroys it and drops its entry.
                    if (e.count <= 0)
                    {
                        Material.Destroy(e.customMat);
                        e.baseMat = null;
                        list.RemoveAt(i);
                    }
                    return;
                }
            }
        }

        public static void Clear()
        {
            for (int i = 0; i < list.Count; ++i)
            {
                MatEntry e = list[i];
                Material.Destroy(e.customMat);
                e.baseMat = null;
            }
            list.Clear();
        }

    }

}
