/*
 * Packs every file under a source directory, recursively, into one byte archive in the layout
 * DirectoryUnzipper reads: an int count, then for each file a relative name and its bytes. Start
 * runs synchronously on the calling thread. It builds the whole archive in memory and reports
 * progress per file, then writes the result to the output path and sets isDone. Names ending in
 * ".lua.bytes" are stored without ".bytes".
 */
using System.IO;

namespace Framework
{
    public class DirectoryZipper
    {
        /// <summary>
        /// 资源文件路径
        /// </summary>
        private string _sourcePath;
        /// <summary>
        /// 压缩后的文件路径
        /// </summary>
        private string _outputPath;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="sourcePath">source path of the directory</param>
        /// <param name="outputPath">output of the zip file</param>
        public DirectoryZipper(string sourcePath, string outputPath)
        {
            isDone = false;
            _sourcePath = sourcePath;
            _outputPath = outputPath;
            progress = new DirectoryZipProgress();
        }

        /// <summary>
        /// 是否进行完毕
        /// </summary>
        public bool isDone { get; private set; }

        public DirectoryZipProgress progress { get; private set; }

        public void Start()
        {
            var byteBuffer = new ByteBuffer();
            var paths = Directory.GetFiles(_sourcePath, "*.*", SearchOption.AllDirectories);
            var total = paths.Length;
            byteBuffer.WriteInt(total);
            if (progress != null)
            {
                progress.SetProgress(0, total);
            }

            for (var i = 0; i < total; i++)
            {
                var path = FileUtil.GetUniformPath(paths[i]);
                // The relative name is cut by the source path's character length, so the source
                // path must be in the same form GetUniformPath gives. For example, source
                // "Assets/Lua" with file "Assets/Lua/ui/a.lua" gives "/ui/a.lua".
                var fileName = path.Substring(_sourcePath.Length);
                // .lua.bytes文件去掉.bytes后缀
                if (fileName.EndsWith(".lua.bytes")) fileName = fileName.Substring(0, fileName.Length - 6);                       
                byteBuffer.WriteString(fileName);
                byteBuffer.WriteBytes(File.ReadAllBytes(path));
                if (progress != null)
                {
                    progress.SetProgress(i + 1, total);
                }
            }

            var bytes = byteBuffer.ToBytes();
            // The output is opened only once every source file has been read.
            var fileStream = new FileStream(_outputPath, FileMode.Create);
            fileStream.Write(bytes, 0, bytes.Length);
            fileStream.Flush();
            fileStream.Close();
            byteBuffer.Close();
            isDone = true;
        }
    }
}
