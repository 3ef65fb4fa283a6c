/*
 * Static helpers for working with GameObject hierarchies. They set the layer, tag or renderer
 * sorting layer recursively, get or add a component, search for a child by name depth first,
 * convert screen points into canvas coordinates, and swap shaders on DragonBones displays. The
 * recursive helpers go as deep as the hierarchy does. ApplayScaleEffect relies on
 * GameObjectScaleEffect starting and stopping its pulse through its enable state.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

namespace Framework
{
    public class GameObjectUtil
    {
        /// <summary>
        /// 设置图层
        /// </summary>
        public static void SetLayer(GameObject gameObject, int layer, bool recursive)
        {
            // Sets the root first, then every descendant when recursive is true. Children are
            // visited last to first, which does not change the result.
            gameObject.layer = layer;
            if (recursive)
            {
                Transform tf = gameObject.transform;
                for (int i = tf.childCount - 1; i >= 0; --i)
                {
                    Transform child = tf.GetChild(i);
                    SetLayer(child.gameObject, layer, true);
                }
            }
        }

        /// <summary>
        /// 设置tag
        /// </summary>
        public static void SetTag(GameObject gameObject, string tag, bool recursive)
        {
            // Unity throws if the tag is not defined in the project's tag list.
            gameObject.tag = tag;
            if (recursive)
            {
                Transform tf = gameObject.transform;
                for (int i = tf.childCount - 1; i >= 0; --i)
                {
                    Transform child = tf.GetChild(i);
                    SetTag(child.gameObject, tag, true);
                }
            }
        }

        /// <summary>
        /// 添加组件
        /// </summary>
        public static Component AddComponent(GameObject gameObject, System.Type typeOfComponent)
        {
            // Returns the existing component if there is one, so repeated calls never add
            // duplicates.
            Component component = gameObject.GetComponent(typeOfComponent);
            if (component == null)
            {
                component = gameObject.AddComponent(typeOfComponent);
            }

            return component;
        }

        /// <summary>
        /// 设置sortingLayerId
        /// </summary>
        public static void SetSortingLayer(GameObject gameObject, int layerId)
        {
            // Only the Renderers of descendants are changed; a Renderer on the root object itself
            // keeps its sorting layer.
            Transform tf = gameObject.transform;
            for (int i = 0; i < tf.childCount; ++i)
            {
                Transform child = tf.GetChild(i);
                Renderer renderer = child.GetComponent<Renderer>();
                if (renderer != null)
                {
                    renderer.sortingLayerID = layerId;
                }

                SetSortingLayer(child.gameObject, layerId);
            }
        }

        /// <summary>
        /// 缩放对象特效应用
        /// </summary>
        public static void ApplayScaleEffect(GameObject gameObject, bool isApply)
        {
            // On an active object, AddComponent runs Awake and OnEnable at once, which starts the
            // pulse. Setting enabled to false then triggers OnDisable, which stops it and restores
            // the scale.
            GameObjectScaleEffect gse = gameObject.GetComponent<GameObjectScaleEffect>();
            if (gse == null)
            {
                gse = gameObject.AddComponent<GameObjectScaleEffect>();
            }
            gse.enabled = isApply;
        }

        /// <summary>
        /// 查找子元素
        /// </summary>
        public static Transform FindChild(Transform parent, string childName)
        {
            // A direct child, or a '/' path, that matches through Find wins first. Otherwise the
            // children are searched in order, depth first. For example, if parent A has child B,
            // which holds a child X, and A also has a direct child named X, the direct child is
            // returned.
            if (parent == null)
            {
                return null;
            }

            Transform child = parent.Find(childName);
            if (child != null)
            {
                return child;
            }

            for (int i = 0; i < parent.childCount; i++)
            {
                child = FindChild(parent.GetChild(i), childName);
                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when the parent is null or no match is found.
        /// </summary>
        public static GameObject FindChild(GameObject parent, string childName)
        {
            if (parent == null)
            {
                return null;
            }
            Transform tChild = FindChild(parent.transform, childName);
            if (tChild == null)
            {
                return null;
            }
            return tChild.gameObject;
        }

        /// <summary>
        /// 将屏幕坐标转换为某canvas内的坐标
        /// </summary>
        /// <returns>The to canvas position.</returns>
        /// <param name="canvas">Canvas.</param>
        /// <param name="screenPos">Screen position.</param>
        public static Vector2 CovertToCanvasPosition(Canvas canvas, Vector2 screenPos)
        {
            // The result is in the canvas RectTransform's local space, relative to its pivot,
            // using the canvas worldCamera, which is null for overlay canvases. It returns zero
            // when the point cannot be projected onto the canvas plane.
            RectTransform rect = canvas.transform as RectTransform;

            Vector2 localPos = Vector2.zero;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, new Vector3(screenPos.x, screenPos.y, 0), canvas.worldCamera, out localPos))
            {
                return localPos;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// 将屏幕坐标转换为某canvas内的坐标
        /// </summary>
        /// <returns>The to canvas position.</returns>
        /// <param name="canvasObj">Canvas.</param>
        /// <param name="screenPos">Screen position.</param>
        public static Vector2 CovertToCanvasPosition(GameObject canvasObj, Vector2 screenPos)
        {
            // Throws NullReferenceException if the object has no Canvas component.
            Canvas canvas = canvasObj.GetComponent<Canvas>();

            RectTransform rect = canvas.transform as RectTransform;

            Vector2 localPos = Vector2.zero;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, new Vector3(screenPos.x, screenPos.y, 0), canvas.worldCamera, out localPos))
            {
                return localPos;
            }
            return Vector2.zero;
        }

        /// <summary>
        /// 龙骨动画shader切换
        /// </summary>
        public static Material[] ChangeDragonBonesMat(GameObject db, string shaderName)
        {
            // Each distinct material name is cloned once and given the shader found by
            // YShaderUtils.Find. All displays whose material has that name then share the clone,
            // even if their original materials were different objects with the same name.
            Material newMat = null;
            var matName2Mat = new Dictionary<string, Material>();
            var displays = db.GetComponentsInChildren<DragonBones.UnityUGUIDisplay>();

            foreach (var display in displays)
            {
                if (!matName2Mat.ContainsKey(display.material.name))
                {
                    newMat = new Material(display.material);
                    newMat.shader = YShaderUtils.Find(shaderName);
                    matName2Mat.Add(display.material.name, newMat);
                }
                else
                {
                    newMat = matName2Mat[display.material.name];
                }

                display.material = newMat;
            }

            // The returned array holds one clone per distinct material name.
            var retMatArr = new Material[matName2Mat.Count];
            var matNameArr = new List<string>(matName2Mat.Keys);
            for (int i = 0; i < matName2Mat.Count; ++i)
            {
                retMatArr[i] = matName2Mat[matNameArr[i]];
            }

            return retMatArr;
        }

        public static void SetMatColor(Material mat, Color color)
        {
            // Only sets the "_Color" property; the material's shader must expose it for the call
            // to have any effect.
            mat.SetColor("_Color", color);
        }
        public static void SetMatFloat(Material mat, string key, float value) {
            mat.SetFloat(key, value);
        }
    }
}
