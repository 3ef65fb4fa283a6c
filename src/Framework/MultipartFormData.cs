/*
 * Collects named parts and serializes them on demand into one multipart/form-data body. Text
 * values are stored as UTF-8 with no Content-Type line, byte values as application/octet-stream,
 * and files with a filename and the given media type. Parts keep the order in which they were
 * added. Byte arrays are kept by reference until GetDataBytes writes them, so changing an array
 * before then changes the body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Framework
{
    /// <summary>
    /// multipart/form-data 请求体（RFC 7578）。每部分以 "--" + Boundary 开始，末尾 "--" + Boundary + "--"。
    /// </summary>
    public class MultipartFormData
    {
        private class Part
        {
            public string name;
            public string fileName;
            public string mediaType;
            public byte[] data;
            public int offset;
            public int count;
        }

        private readonly List<Part> _listPart = new List<Part>();

        public MultipartFormData()
        {
            // The "N" format gives 32 hex digits with no dashes; the random value makes the
            // boundary unlikely to appear inside the data.
            Boundary = "----FormBoundary" + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// 分隔符，须与请求头 Content-Type 中的一致
        /// </summary>
        public string Boundary { get; private set; }

        public void AddParameter(string key, string value)
        {
            var data = Encoding.UTF8.GetBytes(value);
            // The whole UTF-8 encoding is sent; a null media type means the part gets no
            // Content-Type line.
            AddPart(key, null, null, data, 0, data.Length);
        }

        public void AddParameter(string key, byte[] value)
        {
            // The whole array is sent, from offset 0.
            AddPart(key, null, "application/octet-stream", value, 0, value.Length);
        }

        public void AddFileObject(string key, string fileName, byte[] value, int offset, int count, string mediaType)
        {
            // Only count bytes starting at offset are sent, so a slice of a larger buffer can be
            // uploaded.
            AddPart(key, fileName, mediaType, value, offset, count);
        }

        /// <summary>
        /// Builds the whole body from the parts added so far; bufferSize is the initial capacity.
        /// </summary>
        public byte[] GetDataBytes(int bufferSize)
        {
            // The stream grows past bufferSize when the body is larger, so the value only avoids
            // reallocations.
            var stream = new MemoryStream(bufferSize);
            for (int i = 0; i < _listPart.Count; i++)
            {
                var part = _listPart[i];
                var header = new StringBuilder();
                header.Append("--").Append(Boundary).Append("\r\n");
                header.Append("Content-Disposition: form-data; name=\"").Append(part.name).Append('"');
                if (part.fileName != null)
                {
                    header.Append("; filename=\"").Append(part.fileName).Append('"');
                }
                header.Append("\r\n");
                if (part.mediaType != null)
                {
                    header.Append("Content-Type: ").Append(part.mediaType).Append("\r\n");
                }
                // This blank line ends the part's headers, and the data follows directly after it.
                header.Append("\r\n");
                Write(stream, header.ToString());
                stream.Write(part.data, part.offset, part.count);
                // The CRLF after the data belongs in front of the next delimiter.
                Write(stream, "\r\n");
            }
            // For example, one parameter a=1 gives "--B\r\nContent-Disposition: form-data;
            // name=\"a\"\r\n\r\n1\r\n--B--\r\n", where B is the boundary. With no parts, the body
            // is just this closing line.
            Write(stream, "--" + Boundary + "--\r\n");
            return stream.ToArray();
        }

        private void AddPart(string name, string fileName, string mediaType, byte[] data, int offset, int count)
        {
            var part = new Part();
            part.name = name;
            part.fileName = fileName;
            part.mediaType = mediaType;
            part.data = data;
            part.offset = offset;
            part.count = count;
            _listPart.Add(part);
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
