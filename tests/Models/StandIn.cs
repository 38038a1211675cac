using System;
using System.Net.Http;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Service;
using Belvevik.Tests.Requests;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using StandIn.Servers;
using Xunit;

namespace Belvevik.Tests.Models
{
    // The stand-in game server with a signed-in player "Tester", reached through a Listener that passes each request
    // on and lets a test change the answer of an endpoint ("/game/<endpoint>") before the client reads it. The client
    // is started on it and has loaded the static model and the player's state.
    public sealed class StandIn : IDisposable
    {
        static readonly HttpClient Http = new HttpClient();
        readonly WebApplication _app;
        public readonly Listener Front;
        public readonly World World;
        public readonly Player Me;
        public Func<string, JObject, JObject> Change = (path, answer) => answer;

        public StandIn(Func<string, JObject, JObject> change = null)
        {
            if (change != null) Change = change;
            _app = StandInServers.Start(0);
            World = _app.Services.GetRequiredService<World>();
            InstanceAccount account = new InstanceAccount { Id = "acc-tester", Name = "Tester", TosAccepted = true };
            World.Accounts[account.Id] = account;
            World.InstanceSessions[Client.Session] = account;
            Me = World.PlayerOf(account);
            Front = new Listener((path, body) => (200, Change(path, Forward(path, body)).ToString()));
            Client.Start(Front.Url + "/game");
            Assert.Null(Client.Call(Client.Service<GameService>().LoadStaticModel));
            Sync();
        }

        public void Sync() { Assert.Null(Client.Call(Client.Service<GameService>().ForceSyncWithGameServer)); }

        // Loads the static and the dynamic grid of the player's region, as the world map does.
        public RealmData LoadRealm()
        {
            RealmService realm = Client.Service<RealmService>();
            realm.LoadStaticGrid(false);
            Assert.True(Client.Run(() => Client.Model<StaticGrid>() != null));
            realm.LoadDynamicGrid();
            Assert.True(Client.Run(() => realm.RealmIsLoaded));
            return realm.GetRealmData();
        }

        // Moves the game server's clock on (tasks, marches and heals finish by it).
        public void Advance(int seconds) { Http.PostAsync(World.BaseUrl + "/admin/clock?advance=" + seconds, null).Wait(); }

        JObject Forward(string path, string body)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, World.BaseUrl + path) { Content = new StringContent(body) };
            request.Headers.Add("X-AUTH-SESSION-ID", Client.Session);
            return JObject.Parse(Http.Send(request).Content.ReadAsStringAsync().Result);
        }

        public void Dispose()
        {
            Front.Dispose();
            _app.StopAsync().Wait();
        }
    }
}
