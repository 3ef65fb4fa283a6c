using System.IO;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// 文件地址与文件读写的辅助方法
    /// </summary>
    public static class FileUtil
    {
        /// <summary>
        /// 包内（StreamingAssets）文件的地址
        /// </summary>
        public static string GetAppFileUrl(string fileName)
        {
            return "file://" + Application.streamingAssetsPath + "/" + fileName;
        }

        /// <summary>
        /// 本地（LocalPath）文件的地址
        /// </summary>
        public static string GetLocalFileUrl(string fileName)
        {
            return "file://" + FileConfig.LocalPath + "/" + fileName;
        }

        /// <summary>
        /// 本地有更新的文件时用本地的，否则用包内的
        /// </summary>
        public static string GetFileUrl(string fileName)
        {
            if (File.Exists(FileConfig.LocalPath + "/" + fileName))
            {
                return GetLocalFileUrl(fileName);
            }
            return GetAppFileUrl(fileName);
        }

        public static void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                // The delete is recursive, so files and subfolders go too; a missing folder is
                // silently skipped.
                Directory.Delete(path, true);
            }
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                // A missing file is silently skipped instead of raising an error.
                File.Delete(path);
            }
        }

        /// <summary>
        /// 写入文本（UTF-8），目录不存在时先创建，已有文件被覆盖
        /// </summary>
        public static void SaveFile(string path, string text)
        {
            // The folder must exist before WriteAllText, which does not create it.
            CreateFileDirectory(path);
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// 创建文件所在的目录
        /// </summary>
        public static void CreateFileDirectory(string filePath)
        {
            var dir = GetFileDirectory(filePath);
            // An empty result means the path is a bare file name in the working folder, so there
            // is nothing to create.
            if (dir.Length > 0 && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

        /// <summary>
        /// 统一用 "/" 作分隔符："a\\b/c.txt" 得到 "a/b/c.txt"
        /// </summary>
        public static string GetUniformPath(string path)
        {
            return path.Replace('\\', '/');
        }

        /// <summary>
        /// 文件所在目录（不带末尾分隔符）："a/b/c.txt" 得到 "a/b"，没有目录时为空串
        /// </summary>
        public static string GetFileDirectory(string filePath)
        {
            // Either separator counts, so a mixed path such as "a\b/c.txt" splits at the last one
            // and gives "a\b"; the separators are not made uniform.
            int index = filePath.LastIndexOfAny(new[] { '/', '\\' });
            return index < 0 ? string.Empty : filePath.Substring(0, index);
        }
    }
}
