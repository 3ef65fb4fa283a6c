// Stand-in of the Unity engine (UnityEngine): WWW doing real reads (file:// from disk, http:// over the network).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient _http = new HttpClient();

        readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        volatile bool _isDone;
        volatile string _error;
        byte[] _bytes;
        AssetBundle _assetBundle;

        public WWW(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = url.Substring("file://".Length);
                try
                {
                    _bytes = File.ReadAllBytes(path);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    _error = "Cannot read " + path;
                }
                _isDone = true;
            }
            else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Task.Run(() => Download(url));
            }
            else
            {
                _error = "Neither a file:// nor an http(s):// url: " + url;
                _isDone = true;
            }
        }

        async Task Download(string address)
        {
            try
            {
                using (HttpResponseMessage resp = await _http.GetAsync(address, _cancel.Token))
                {
                    if (!resp.IsSuccessStatusCode)
                        _error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    else
                        _bytes = await resp.Content.ReadAsByteArrayAsync(_cancel.Token);
                }
            }
            catch (Exception e)
            {
                _error = e is OperationCanceledException ? "Request aborted" : e.Message;
            }
            _isDone = true;
        }

        public bool isDone => _isDone;
        /// <summary>
        /// Progress is only ever 0 or 1 in this stub, while Unity reports fractional progress as
        /// the download advances.
        /// </summary>
        public float progress => _isDone ? 1f : 0f;
        public string error => _isDone ? _error : null;
        public byte[] bytes => _isDone && _bytes != null ? _bytes : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');

        public AssetBundle assetBundle
        {
            get
            {
                if (_assetBundle == null && _isDone && _bytes != null)
                    _assetBundle = AssetBundle.LoadFromMemory(_bytes);
                return _assetBundle;
            }
        }

        public void Dispose()
        {
            if (!_isDone)
                _cancel.Cancel();
        }
    }
}
