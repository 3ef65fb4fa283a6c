/*
 * Provides the shared flow for DragonBones data parsers. Parse stores the asset's text, bytes and
 * scale in protected fields, then calls the subclass's StartParse and returns its result.
 * Subclasses call Complete to raise the completion event, and Dispose forwards to StopParse. A
 * serializable record of a texture region follows, with a name, a rotation flag and a pivot.
 */
using System;
using UnityEngine;

namespace DragonBones
{
    /// <summary>
    /// 用于解析龙骨数据的解析器
    /// </summary>
    public abstract class YBDragonBonesDataParser
    {
        /// <summary>
        /// 解析二进制数据或字符串数据
        /// </summary>
        protected string _text;
        protected byte[] _bytes;
        protected float _scale;

        public string dataName { get; private set; }

        /// <summary>
        /// 解析数据完成事件
        /// </summary>
        public event Action<DragonBonesData> completeEvent;

        /// <summary>
        /// 解析数据并缓存解析后的数据，解析完成将会调用DragonBonesDataParser.completeEvent事件
        /// </summary>
        /// <param name="dataName">数据的名称（用户任意指定）</param>
        /// <param name="data">二进制数据或文本格式的数据（JSON）</param>
        /// <param name="scale">激活该比例(scale)来进行缩放</param>
        /// <returns>解析后的龙骨数据</returns>
        /// <see cref="DragonBones.DragonBonesData"/>
        public DragonBonesData Parse(string dataName, TextAsset data, float scale)
        {
            this.dataName = dataName;
            _text = data.text;
            _bytes = data.bytes;
            // StartParse reads these fields, so they must all be set before it is called.
            _scale = scale;
            return StartParse();
        }

        /// <summary>
        /// 释放解析器的资源
        /// </summary>
        public void Dispose()
        {
            StopParse();
        }

        protected void Complete(DragonBonesData dragonBonesData)
        {
            if (null != completeEvent)
            {
                completeEvent(dragonBonesData);
                // The handlers are cleared after one call, so a later Complete raises nothing
                // unless handlers are added again.
                completeEvent = null;
            }
        }

        protected abstract DragonBonesData StartParse();

        protected abstract void StopParse();
    }


    /// <summary>
    /// Unity 纹理图集数据
    /// </summary>
    [Serializable]
    public class YBUnityTextureData
    {
        public bool rotated;
        public string name;

        public Rectangle region = new Rectangle();
        public Vector2 pivot;
    }
}
