/*
 * Wraps one MemoryStream for either writing or reading, never both. The empty constructor creates
 * only the writer and the byte[] constructor only the reader, so calling a method of the other
 * side hits a null field. Values carry no tags, so reads must follow the exact order and kinds of
 * the writes. Strings go through WriteBytes, so a string and a byte array share the same
 * length-prefixed layout.
 */
using System.IO;
using System.Text;

namespace Framework
{
    /// <summary>
    /// 资源包的读写缓冲。格式（小端）：int 为 4 字节；bytes 为 int 长度加内容；
    /// string 为其 UTF-8 编码按 bytes 写。DirectoryZipper 写、DirectoryUnzipper 读：
    /// int 文件数，然后每个文件 string 文件名、bytes 内容。
    /// </summary>
    public class ByteBuffer
    {
        private readonly MemoryStream _stream;
        private readonly BinaryWriter _writer;
        private readonly BinaryReader _reader;

        /// <summary>
        /// 写入用
        /// </summary>
        public ByteBuffer()
        {
            _stream = new MemoryStream();
            _writer = new BinaryWriter(_stream);
        }

        /// <summary>
        /// 读取用
        /// </summary>
        public ByteBuffer(byte[] data)
        {
            _stream = new MemoryStream(data);
            _reader = new BinaryReader(_stream);
        }

        public void WriteInt(int value)
        {
            _writer.Write(value);
        }

        public void WriteBytes(byte[] value)
        {
            // The length prefix tells ReadBytes where the content ends. For example, {1, 2, 3} is
            // written as the int 3 followed by the three bytes, seven bytes in all.
            _writer.Write(value.Length);
            _writer.Write(value);
        }

        public void WriteString(string value)
        {
            WriteBytes(Encoding.UTF8.GetBytes(value));
        }

        public int ReadInt()
        {
            return _reader.ReadInt32();
        }

        public byte[] ReadBytes()
        {
            int length = _reader.ReadInt32();
            // BinaryReader.ReadBytes returns fewer than length bytes, without throwing, when the
            // stream ends early.
            return _reader.ReadBytes(length);
        }

        public string ReadString()
        {
            return Encoding.UTF8.GetString(ReadBytes());
        }

        public byte[] ToBytes()
        {
            // Flush pushes any data the writer still holds into the stream before the stream is
            // copied out.
            _writer.Flush();
            return _stream.ToArray();
        }

        public void Close()
        {
            // Only one of writer and reader exists for a given buffer, so both are checked before
            // closing.
            if (_writer != null)
            {
                _writer.Close();
            }
            if (_reader != null)
            {
                _reader.Close();
            }
            _stream.Close();
        }
    }
}
