/*
 * Builds the writable local paths from Application.persistentDataPath on every access, so nothing
 * is cached. Updated resources live under Res and updated scripts under Lua, both beneath that
 * path.
 */
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// 本地（可写）目录的路径，每次读取时由 Application.persistentDataPath 得出。
    /// </summary>
    public static class FileConfig
    {
        public static string LocalPath
        {
            get { return Application.persistentDataPath; }
        }

        /// <summary>
        /// 更新下来的资源
        /// </summary>
        public static string LocalResPath
        {
            get { return LocalPath + "/Res"; }
        }

        /// <summary>
        /// 更新下来的脚本
        /// </summary>
        public static string LocalProgramPath
        {
            get { return LocalPath + "/Lua"; }
        }
    }
}
