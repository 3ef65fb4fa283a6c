/*
 * Holds the result of one request, matched back by its request id. SetContent stores the WWW
 * error, replacing any non-empty error with a fixed message, then calls Decode, which subclasses
 * override to parse the content.
 */
using UnityEngine;

namespace Framework
{
    // 一个HTTP请求的响应结果
    public class HttpResponse
    {
        private int _requestId;
        private string _error;

        public HttpResponse(int requestId)
        {
            _requestId = requestId;
        }
        
        public int requestId { get { return _requestId; } }
        public string error { get { return _error; } }

        // 填充返回的数据
        public void SetContent(WWW www)
        {
            // 应答结果
            _error = www.error;

            if (!System.String.IsNullOrEmpty(_error))
            {
                _error = "网络异常";
            }

            // 内容解析
            Decode(www);
        }

        protected virtual void Decode(WWW www) {}
    }
}
