using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Belvevik.Kotr.Context;
using Belvevik.Gripeclient.Service;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Server.Api;
using Belvevik.Shared.Utility.CrossPlatform;
using UnityEngine;

namespace Belvevik.Tests.Requests
{
    // Test plumbing: a tiny HTTP server on 127.0.0.1 that answers each request with what the test's function returns
    // ((status, body) from the path and body) and keeps what it was sent.
    public sealed class Listener : IDisposable
    {
        public readonly List<(string Path, WebHeaderCollection Headers, string Body)> Requests = new List<(string, WebHeaderCollection, string)>();
        readonly HttpListener _http = new HttpListener();
        readonly Func<string, string, (int, string)> _answer;

        public Listener(Func<string, string, (int, string)> answer)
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

        public int Count(string path) { lock (Requests) return Requests.FindAll(r => r.Path == path).Count; }

        void Serve()
        {
            while (_http.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _http.GetContext(); } catch (HttpListenerException) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
            string path = ctx.Request.Url.AbsolutePath;
            lock (Requests) Requests.Add((path, (WebHeaderCollection)ctx.Request.Headers, body));
            (int status, string reply) = _answer(path, body);
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reply ?? "");
            try { ctx.Response.StatusCode = status; ctx.Response.OutputStream.Write(bytes, 0, bytes.Length); ctx.Response.Close(); }
            catch (Exception) { } // the client gave up or the test ended
        }

        public void Dispose() { _http.Close(); }
    }

    public static class Client
    {
        public const string Session = "test-session";

        // A new KotrContext (the process-wide one is replaced), set up as 007's ContextHandler does: clock, coroutine
        // starter on a client object, version, API key, chat services, platform addresses, the account's game session,
        // then the game server (SetupGame builds the ServerContext with KotrInitialiser's parsers and services).
        public static void Start(string gameUrl, string platformUrl = "http://127.0.0.1:9/platform")
        {
            EngineLoop.Reset();
            typeof(KotrContext).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // A new process has no sync handlers yet: those of a client started by an earlier test (its SigilManagers) throw here.
            typeof(GameEvents).GetField("OnSyncCompleteDelegate", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, (GameEvents.SyncCompleteEvent)(() => { }));
            KotrContext kotr = KotrContext.Instance;
            kotr.ResetConnectionAttempts();
            kotr.DateTimeFactory = new CrossPlatformDateTimeFactory();
            kotr.CoroutineStarter = new GameObject("client").AddComponent<CrossPlatformCoroutineStarter>();
            kotr.ClientVersion = "1.4";
            kotr.PlatformApiKey = "api-key";
            kotr.SetupChat(new WebSocketChatService(), new WebSocketChatService());
            kotr.SetupPlatform(platformUrl, platformUrl, platformUrl);
            Accounts.GetUserAccount().GameSessionId = Session;
            kotr.SetupGame(gameUrl, "127.0.0.1:9", "", false);
        }

        public static AccountsService Accounts
        {
            get { return (AccountsService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE); }
        }

        public static T Service<T>() where T : GSService { return KotrContext.Instance.ServerContext.Api.Services.GetService<T>(); }

        public static T Model<T>() where T : GSModel { return KotrContext.Instance.ServerContext.Api.Models.FetchModel<T>(); }

        // Runs a service call that reports through a CallbackContainer until it does; returns its error, null on success.
        public static GSError Call(Action<CallbackContainer<int>> call)
        {
            GSError error = null;
            bool done = false;
            call(new CallbackContainer<int>(i => done = true, e => { error = e; done = true; }));
            Xunit.Assert.True(Run(() => done));
            return error;
        }

        // Runs the engine's frames (the requests' coroutines) until done() or 20 s.
        public static bool Run(Func<bool> done) { return EngineLoop.RunUntil(done, 20); }
    }
}
