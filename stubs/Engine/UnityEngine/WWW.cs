// Stand-in for the Unity engine's WWW (not the real engine): an HTTP GET/POST over System.Net.Http.HttpClient on the thread pool (or a file:// read);
// isDone turns true when it ends, never in the frame that made it (as Unity's), error is null on 2xx, else like Unity's ("404 Not Found", "Couldn't connect to server").
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Caching
    {
        /// <summary>
        /// Always true in this stub. In Unity, it reports whether the caching system has finished
        /// initializing.
        /// </summary>
        public static bool ready { get { return true; } }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_http = new HttpClient(new HttpClientHandler { UseCookies = false, AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate });

        readonly string _url;
        readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        volatile bool _isDone;
        readonly int _frame = Time.frameCount;
        byte[] _bytes = new byte[0];
        string _error;
        Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();
        AssetBundle _assetBundle;

        public WWW(string url) : this(url, null, (IEnumerable<KeyValuePair<string, string>>)null) { }

        public WWW(string url, byte[] postData, Hashtable headers)
            : this(url, postData, headers == null ? null : headers.Cast<DictionaryEntry>().Select(e => new KeyValuePair<string, string>(e.Key.ToString(), e.Value == null ? "" : e.Value.ToString())).ToList())
        { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, (IEnumerable<KeyValuePair<string, string>>)headers) { }

        WWW(string url, byte[] postData, IEnumerable<KeyValuePair<string, string>> headers)
        {
            _url = url;
            List<KeyValuePair<string, string>> headerList = headers == null ? new List<KeyValuePair<string, string>>() : headers.ToList();
            Interlocked.Increment(ref EngineLoop.s_requestsInFlight);
            Task.Run(() => Run(postData, headerList));
        }

        // There is no download cache here: the bundle is fetched each time.
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        public string url { get { return _url; } }

        public bool isDone { get { return _isDone && Time.frameCount != _frame; } }

        public override bool keepWaiting { get { return !isDone; } }

        /// <summary>
        /// Progress jumps from 0 straight to 1 when the request ends in this stub. Unity's WWW
        /// reports the fraction downloaded so far as the transfer goes on.
        /// </summary>
        public float progress { get { return _isDone ? 1f : 0f; } }

        public string error { get { return _isDone ? _error : null; } }

        public byte[] bytes { get { return _isDone ? _bytes : new byte[0]; } }

        public string text
        {
            get
            {
                if (!_isDone) return "";
                byte[] b = _bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return System.Text.Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public Dictionary<string, string> responseHeaders { get { return _isDone ? _responseHeaders : new Dictionary<string, string>(); } }

        // The downloaded data as an asset bundle (see AssetBundle for the stand-in's format); null when it is not one.
        public AssetBundle assetBundle
        {
            get
            {
                if (!_isDone || _error != null) return null;
                if (_assetBundle == null) _assetBundle = AssetBundle.LoadFromMemory(_bytes);
                return _assetBundle;
            }
        }

        public void Dispose()
        {
            _cancel.Cancel();
        }

        async Task Run(byte[] postData, List<KeyValuePair<string, string>> headers)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(_url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https" && uri.Scheme != "file"))
                {
                    _error = "<url> malformed";
                    return;
                }
                if (uri.Scheme == "file")
                {
                    string path = uri.LocalPath;
                    if (File.Exists(path)) _bytes = await File.ReadAllBytesAsync(path, _cancel.Token);
                    else _error = "Couldn't open file " + path;
                    return;
                }
                using (HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri))
                {
                    string contentType = "application/x-www-form-urlencoded";
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                        else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    if (postData != null)
                    {
                        request.Content = new ByteArrayContent(postData);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    using (HttpResponseMessage response = await s_http.SendAsync(request, _cancel.Token))
                    {
                        _bytes = await response.Content.ReadAsByteArrayAsync();
                        Dictionary<string, string> rh = new Dictionary<string, string>();
                        // Unity's WWW keeps the status line under the key "NULL" (it has no header name).
                        rh["NULL"] = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers))
                            rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        _responseHeaders = rh;
                        int code = (int)response.StatusCode;
                        if (code < 200 || code > 299) _error = code + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                _error = "Request aborted";
            }
            catch (HttpRequestException e)
            {
                _error = e.InnerException is System.Net.Sockets.SocketException ? "Couldn't connect to server" : e.Message;
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
            finally
            {
                _isDone = true;
                Interlocked.Decrement(ref EngineLoop.s_requestsInFlight);
            }
        }
    }
}
