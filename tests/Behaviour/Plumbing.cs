using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Context;
using Belvevik.Shared.Utility.CrossPlatform;
using UnityEngine;

namespace Belvevik.Tests.Behaviour
{
    // Test plumbing: a blank engine, the game context as the start-up sets it up, and a local server.
    public static class Plumbing
    {
        /// <summary>The library's shipped resources (the settings files), found from this source file.</summary>
        public static string ShippedResources([CallerFilePath] string here = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "Belvevik", "Resources"));
        }

        /// <summary>A blank engine reading the shipped resources, with empty player prefs.</summary>
        public static void FreshEngine()
        {
            EngineLoop.ResourcesRoot = ShippedResources();
            EngineLoop.Reset();
            PlayerPrefs.DeleteAll();
        }

        /// <summary>
        /// A new process's game context on a blank engine, set up as ClientSingleton.Start and the login's endpoints step
        /// set it up through ContextHandler (the platform at platformUrl, the game server at gameUrl if given). ClientSingleton,
        /// whose settings the context and the login read, stays inactive, so that its managers (subscribed to process-wide
        /// events) don't outlive the test.
        /// </summary>
        public static void StartContext(string platformUrl, string gameUrl = null)
        {
            EndContext();
            FreshEngine();
            GameObject client = new GameObject("ClientSingleton");
            client.SetActive(false);
            Singleton(typeof(ClientSingleton), "instance").SetValue(null, client.AddComponent<ClientSingleton>());
            ContextHandler.Instance.InitialiseContext(new CrossPlatformDateTimeFactory(), new CrossPlatformWWW(),
                new GameObject("coroutines").AddComponent<CrossPlatformCoroutineStarter>(), "1.4", "api-key");
            ContextHandler.Instance.InitialiseNetwork(platformUrl + "/", platformUrl + "/", platformUrl + "/");
            if (gameUrl == null) return;
            ((AccountsService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE)).GetUserAccount().GameSessionId = "session-1";
            ContextHandler.Instance.InitGameNetwork(gameUrl, "127.0.0.1:9", "");
        }

        /// <summary>
        /// Leaves the process-wide context, its handler and ClientSingleton unmade, as in a new process, without the log
        /// handler of an earlier ClientSingleton (its OnDestroy does not remove it).
        /// </summary>
        public static void EndContext()
        {
            EngineLoop.Reset();
            var logHandlers = (Application.LogCallback)typeof(Application).GetField("logMessageReceived", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            foreach (Application.LogCallback handler in logHandlers?.GetInvocationList() ?? new Delegate[0])
                if (handler.Target is ClientSingleton) Application.logMessageReceived -= handler;
            Singleton(typeof(KotrContext), "_instance").SetValue(null, null);
            Singleton(typeof(ContextHandler), "_instance").SetValue(null, null);
            Singleton(typeof(ClientSingleton), "instance").SetValue(null, null);
        }

        static FieldInfo Singleton(Type type, string field) { return type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static); }
    }

    // Test plumbing: an HTTP server on 127.0.0.1 (a free port) answering each request with what the test's function returns.
    // A null answer holds the request unanswered until the server is disposed.
    public sealed class LocalServer : IDisposable
    {
        public sealed class Request
        {
            public string Path;
            public WebHeaderCollection Headers;
            public byte[] Body;
        }

        readonly HttpListener _http = new HttpListener();
        readonly Func<Request, (int, object)?> _answer;

        public LocalServer(Func<Request, (int, object)?> answer)
        {
            _answer = answer;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _http.Prefixes.Add(Url + "/");
            _http.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = _http.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            try
            {
                MemoryStream body = new MemoryStream();
                ctx.Request.InputStream.CopyTo(body);
                var answer = _answer(new Request { Path = ctx.Request.Url.AbsolutePath, Headers = (WebHeaderCollection)ctx.Request.Headers, Body = body.ToArray() });
                if (answer == null) return;
                (int status, object reply) = answer.Value;
                byte[] bytes = reply as byte[] ?? Encoding.UTF8.GetBytes((string)reply ?? "");
                ctx.Response.StatusCode = status;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { } // the client gave up or the test ended
        }

        public void Dispose() { _http.Close(); }
    }
}
