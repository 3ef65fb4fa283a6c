/*
 * Models outgoing HTTP requests. An abstract base gives each request an id, a URL and a method,
 * and subclasses supply the headers and an optional body. The form subclass collects fields and
 * files into a MultipartFormData and always sends as POST. Its Content-Type header carries that
 * object's boundary, so the headers and the body must come from the same instance.
 */
using System.Collections.Generic;


namespace Framework
{
    public enum HttpRequestType
    {
        UNKNOWN,
        GET,
        POST,
    }

    // 一个HTTP请求
    public abstract class HttpRequest
    {
        // 请求唯一标记
        private static int RequestCount = 1;

        public string url;
        public int id;

        private HttpRequestType _requestType = HttpRequestType.UNKNOWN;

        public HttpRequest(string url, HttpRequestType requestType)
        {
            // The id comes from a static counter that starts at 1, so the first request created
            // gets 1 and the second gets 2.
            id = RequestCount;
            ++RequestCount;

            this.url = url;
            this._requestType = requestType;
        }

        public HttpRequestType requestType
        {
            get { return _requestType; }
        }

        // 可覆盖方法
        public virtual byte[] GetData()
        {
            // Returning null means a subclass that does not override this sends no body bytes.
            return null;
        }

        // 必须实现方法
        public abstract Dictionary<string, string> GetHeaders();
    }

    // 表单类型数据
    public class HttpRequest_FormData: HttpRequest
    {
        private MultipartFormData _formData;

        public HttpRequest_FormData(string url):
            base(url, HttpRequestType.POST)
        {
            _formData = new MultipartFormData();
        }

        public void AddParameter(string key, string value)
        {
            _formData.AddParameter(key, value);
        }

        public void AddParameterBytes(string key, byte[] value)
        {
            _formData.AddParameter(key, value);
        }

        public void AddFileObject(string key, string name, byte[] value, string mediaType)
        {
            // The whole array is sent, from offset 0 to value.Length, so a null value throws here.
            _formData.AddFileObject(key, name, value, 0, value.Length, mediaType);
        }

        public override Dictionary<string, string> GetHeaders()
        {
            var h = new Dictionary<string, string>();
            // The boundary must be the one GetDataBytes uses to separate the parts, or the server
            // cannot split the body.
            h.Add("Content-Type", "multipart/form-data; boundary=" + _formData.Boundary);
            return h;
        }

        public override byte[] GetData()
        {
            return _formData.GetDataBytes(4096);
        }
    }
}
