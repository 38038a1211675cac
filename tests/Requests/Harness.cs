using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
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
    // Test plumbing: the local server of tests/Behaviour answering each request with what the test's function returns
    // ((status, body) from the path and body), keeping what it was sent.
    public sealed class Listener : IDisposable
    {
        public readonly List<(string Path, WebHeaderCollection Headers, string Body)> Requests = new List<(string, WebHeaderCollection, string)>();
        readonly Belvevik.Tests.Behaviour.LocalServer _server;

        public Listener(Func<string, string, (int, string)> answer)
        {
            _server = new Belvevik.Tests.Behaviour.LocalServer(r =>
            {
                string body = System.Text.Encoding.UTF8.GetString(r.Body);
                lock (Requests) Requests.Add((r.Path, r.Headers, body));
                return answer(r.Path, body);
            });
        }

        public string Url { get { return _server.Url; } }

        public int Count(string path) { lock (Requests) return Requests.FindAll(r => r.Path == path).Count; }

        public void Dispose() { _server.Dispose(); }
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
