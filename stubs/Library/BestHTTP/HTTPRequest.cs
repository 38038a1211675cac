// Stand-in for BestHTTP's HTTPRequest (not the real library): a GET over .NET's HttpClient with progress, abort and a main-thread callback.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    /// <summary>
    /// Send starts the download on a worker; Callback runs on the main thread once it ends. A
    /// response of any status code counts as finished; Exception is set only when no response
    /// could be read (network error or Abort).
    /// </summary>
    public sealed class HTTPRequest
    {
        private readonly CancellationTokenSource _abort = new CancellationTokenSource();
        private long _downloaded;
        private long _downloadLength;

        public HTTPRequest(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }

        public OnRequestFinishedDelegate Callback;

        public HTTPResponse Response { get; private set; }

        public Exception Exception { get; private set; }

        /// <summary>
        /// Bytes read so far.
        /// </summary>
        public int Downloaded
        {
            get { return (int)Interlocked.Read(ref _downloaded); }
        }

        /// <summary>
        /// The Content-Length of the response, 0 until the headers arrive or when the server sends none.
        /// </summary>
        public int DownloadLength
        {
            get { return (int)Interlocked.Read(ref _downloadLength); }
        }

        public HTTPRequest Send()
        {
            return HTTPManager.SendRequest(this);
        }

        public void Abort()
        {
            _abort.Cancel();
        }

        internal void Start()
        {
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage message = await HTTPManager.Client.GetAsync(Uri, HttpCompletionOption.ResponseHeadersRead, _abort.Token))
                    {
                        Interlocked.Exchange(ref _downloadLength, message.Content.Headers.ContentLength ?? 0);
                        MemoryStream data = new MemoryStream();
                        using (Stream body = await message.Content.ReadAsStreamAsync(_abort.Token))
                        {
                            byte[] buffer = new byte[16 * 1024];
                            int read;
                            while ((read = await body.ReadAsync(buffer, 0, buffer.Length, _abort.Token)) > 0)
                            {
                                data.Write(buffer, 0, read);
                                Interlocked.Add(ref _downloaded, read);
                            }
                        }
                        Response = new HTTPResponse(data.ToArray());
                    }
                }
                catch (Exception e)
                {
                    Exception = e;
                }
                HTTPManager.RunOnMainThread(() =>
                {
                    if (Callback != null)
                    {
                        Callback(this, Response);
                    }
                });
            });
        }
    }
}
