// Stand-in for BestHTTP's WebSocket (not the real library): a text web socket over .NET's ClientWebSocket, events delivered on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;

namespace BestHTTP.WebSocket
{
    /// <summary>
    /// Open connects on a worker; OnOpen and every OnMessage run on the main thread through
    /// HTTPManager's per-frame hook. Sends go out one at a time in the order Send was called.
    /// </summary>
    public sealed class WebSocket
    {
        private readonly Uri _uri;
        private readonly ClientWebSocket _socket = new ClientWebSocket();
        private readonly CancellationTokenSource _closing = new CancellationTokenSource();
        private readonly Queue<string> _outgoing = new Queue<string>();
        private bool _sending;

        public OnWebSocketOpenDelegate OnOpen;
        public OnWebSocketMessageDelegate OnMessage;

        public WebSocket(Uri uri)
        {
            _uri = uri;
            PingFrequency = 1000;
        }

        /// <summary>
        /// Milliseconds between keep-alive frames. .NET's socket sends them itself and takes the
        /// interval only when Open connects, so its keep-alive stands for BestHTTP's ping thread;
        /// StartPingThread keeps what the caller set.
        /// </summary>
        public int PingFrequency { get; set; }

        public bool StartPingThread { get; set; }

        public bool IsOpen
        {
            get { return _socket.State == WebSocketState.Open; }
        }

        public void Open()
        {
            HTTPManager.Setup();
            _socket.Options.KeepAliveInterval = TimeSpan.FromMilliseconds(PingFrequency);
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    await _socket.ConnectAsync(_uri, _closing.Token);
                }
                catch (Exception)
                {
                    return;
                }
                HTTPManager.RunOnMainThread(() =>
                {
                    if (OnOpen != null)
                    {
                        OnOpen(this);
                    }
                });
                await Receive();
            });
        }

        private async System.Threading.Tasks.Task Receive()
        {
            byte[] buffer = new byte[8 * 1024];
            MemoryStream message = new MemoryStream();
            try
            {
                while (_socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), _closing.Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        return;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                    {
                        continue;
                    }
                    if (result.MessageType == WebSocketMessageType.Text)
                    {
                        string text = Encoding.UTF8.GetString(message.ToArray());
                        HTTPManager.RunOnMainThread(() =>
                        {
                            if (OnMessage != null)
                            {
                                OnMessage(this, text);
                            }
                        });
                    }
                    message.SetLength(0);
                }
            }
            catch (Exception)
            {
                // The connection ended (closed, aborted or broken); IsOpen now reports false.
            }
        }

        public void Send(string message)
        {
            lock (_outgoing)
            {
                _outgoing.Enqueue(message);
                if (_sending)
                {
                    return;
                }
                _sending = true;
            }
            System.Threading.Tasks.Task.Run(async () =>
            {
                while (true)
                {
                    string next;
                    lock (_outgoing)
                    {
                        if (_outgoing.Count == 0)
                        {
                            _sending = false;
                            return;
                        }
                        next = _outgoing.Dequeue();
                    }
                    try
                    {
                        await _socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(next)), WebSocketMessageType.Text, true, _closing.Token);
                    }
                    catch (Exception)
                    {
                        lock (_outgoing)
                        {
                            _outgoing.Clear();
                            _sending = false;
                        }
                        return;
                    }
                }
            });
        }

        public void Close()
        {
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    // The receive loop ends when the server answers the close.
                    await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                }
                catch (Exception)
                {
                    _closing.Cancel();
                }
            });
        }
    }
}
