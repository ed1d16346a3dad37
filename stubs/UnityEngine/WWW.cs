// Stand-in for UnityEngine.WWW (the Unity engine is not here): file:// URLs read the file; http
// URLs are fetched only from this machine (loopback), any other host answers with an error.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWW : IDisposable
    {
        private static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly string _url;
        private Task<byte[]> _task;
        private byte[] _bytes;
        private string _error;

        public WWW(string url)
        {
            _url = url;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                _error = "Malformed URL";
            }
            else if (uri.IsFile)
            {
                if (File.Exists(uri.LocalPath)) { _bytes = File.ReadAllBytes(uri.LocalPath); }
                else { _error = "Couldn't open file " + uri.LocalPath; }
            }
            else if (uri.IsLoopback)
            {
                _task = s_http.GetByteArrayAsync(uri);
            }
            else
            {
                _error = "Could not resolve host: " + uri.Host;
            }
        }

        /// <summary>
        /// The version is ignored and nothing is cached in this stub. Unity keeps downloaded
        /// bundles in its cache by version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public string url { get { return _url; } }
        public bool isDone
        {
            get
            {
                if (_task == null) { return true; }
                if (!_task.IsCompleted) { return false; }
                if (_task.IsFaulted || _task.IsCanceled)
                {
                    _error = _task.Exception == null ? "Request canceled" : _task.Exception.GetBaseException().Message;
                }
                else { _bytes = _task.Result; }
                _task = null;
                return true;
            }
        }
        /// <summary>
        /// Progress jumps straight from 0 to 1 in this stub. Unity reports the fraction downloaded
        /// so far.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? _error : null; } }
        public byte[] bytes { get { return isDone && _bytes != null ? _bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        /// <summary>Bundle files are not read by this stand-in, so a download gives no bundle.</summary>
        public AssetBundle assetBundle { get { return null; } }
        public void Dispose() { _task = null; }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
    }
}
