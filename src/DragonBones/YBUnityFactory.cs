/*
 * Keeps one lazily created factory that all callers share. Init only stores the root object, so
 * root stays null until Init is called, and a second call replaces it.
 */
using UnityEngine;

namespace DragonBones
{
    /// <summary>
    /// 共享的龙骨工厂，Init 时指定其根节点
    /// </summary>
    public class YBUnityFactory
    {
        private static YBUnityFactory _factory;

        public static YBUnityFactory factory
        {
            get
            {
                if (_factory == null)
                {
                    _factory = new YBUnityFactory();
                }
                return _factory;
            }
        }

        /// <summary>
        /// 工厂的根节点
        /// </summary>
        public GameObject root { get; private set; }

        public void Init(GameObject root)
        {
            this.root = root;
        }
    }
}
