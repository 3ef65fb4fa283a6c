/*
 * Holds the done count, the total and the completed fraction of an archive pack or unpack, all set
 * together by SetProgress.
 */
namespace Framework
{
    /// <summary>
    /// 压缩文件的进度
    /// </summary>
    public class DirectoryZipProgress : ICodeProgress
    {
        /// <summary>
        /// 已经解压的文件进度
        /// </summary>
        public int progress { get; private set; }
        /// <summary>
        /// 压缩包文件中本身的总共文件数
        /// </summary>
        public int total { get; private set; }
        /// <summary>
        /// 本次解压缩的总进度比例
        /// </summary>
        public float percent { get; private set; }

        public void SetProgress(long inSize, long outSize)
        {
            progress = (int) inSize;
            total = (int) outSize;
            // A total of zero makes this a float division of 0 by 0, which yields NaN.
            percent = (float) inSize / outSize;
        }
    }
}
