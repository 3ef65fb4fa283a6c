/*
 * A single callback that receives progress as a pair of long sizes, one for input and one for
 * output.
 */
namespace Framework
{
    /// <summary>
    /// 打包、解包的进度回报
    /// </summary>
    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    }
}
