/*
 * Feeds scripted game server answers to a client started fresh for each call and checks what the
 * dispatch does with them. Keyed models are stored and read back through services, while the root
 * data only sets the server clock. A volatile task reaches just its own request's event. An error
 * list fails the call while the answer's models are still stored. Repeated 500 answers end as a
 * network error, and each request carries session, version and JSON headers.
 */
using System;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Server.Api;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Events;
using Xunit;

namespace Belvevik.Tests.Requests
{
    // RequestDispatcher and GSParserRegistry, as KotrContext.SetupGame joins them (KotrInitialiser's parsers and
    // services), running each game server answer through the error, root and keyed parsers and storing or announcing
    // the models by their action.
    public class DispatcherTests
    {
        /// <summary>
        /// A keyed resources block whose silver of 120 the tests read back to prove the model was
        /// stored; the other fields fill out the block.
        /// </summary>
        const string Resources = "\"resources\":{\"premium_currency\":5,\"silver\":120,\"food\":1,\"stone\":2,\"wood\":3,\"ore\":4,"
            + "\"available_workers\":6,\"_population\":7,\"resource_caps\":{\"food\":9,\"stone\":9,\"wood\":9,\"ore\":9,\"silver\":9},\"gold_purchase\":{}}";

        /// <summary>
        /// Answers every request with reply, starts the client against that listener and runs one
        /// forced sync until its callback reports; returns the error, or null on success.
        /// </summary>
        static GSError Sync(string reply)
        {
            using (Listener game = new Listener((path, body) => (200, reply)))
            {
                Client.Start(game.Url);
                return Client.Call(Client.Service<GameService>().ForceSyncWithGameServer);
            }
        }

        [Fact]
        public void AKeyedModelIsStoredAndItsListenersGetItWhileUnknownKeysAreSkipped()
        {
            // The unmatched no_parser_for_this key is passed over without failing the sync, so the
            // error is null.
            Assert.Null(Sync("{" + Resources + ",\"no_parser_for_this\":{}}"));

            Assert.Equal(120, Client.Model<Resources>().Silver);
            Assert.Equal(120, Client.Service<SettlementService>().GetTotalResourceAmount(ResourceTypes.SILVER));
        }

        [Fact]
        public void TheRootParserRunsOnEveryAnswerAndItsNotifyOnlyModelSetsTheServerClockWithoutBeingStored()
        {
            // A server clock three hours ahead: once the answer sets it, converting that time back
            // gives roughly local now, within the seconds the test itself takes.
            DateTime server = DateTime.UtcNow.AddHours(3);
            Sync("{\"server_time\":\"" + server.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\"}");

            Assert.InRange((DateTimeUtils.ServerToLocalTime(server) - DateTime.UtcNow).TotalSeconds, -5, 1);
            // The root model is only announced, so the model store holds none.
            Assert.Null(Client.Model<ResponseRootData>());
        }

        [Fact]
        public void AVolatileModelGoesOnlyToTheRequestThatFetchedIt()
        {
            // item_id 2 and item_count 15 come out of OnTroopsSpawned as the unit and the count.
            string task = "{\"completed_task\":{\"task_id\":7,\"item_id\":2,\"item_type\":1,\"item_count\":15,\"district_name\":\"KEEP\","
                + "\"duration\":60,\"start_time\":\"2020-01-01 00:00:00.000\"}}";
            (int, int) spawned = (0, 0);
            MilitaryEvents.UnitsSpawnedEvent onSpawned = (unit, count) => spawned = (unit, count);
            MilitaryEvents.OnTroopsSpawned += onSpawned;
            using (Listener game = new Listener((path, body) => (200, task)))
            {
                Client.Start(game.Url);
                Client.Service<SettlementService>().CollectTaskItem(QueueData.QueueType.RECRUITER, 7);
                // Pumps engine frames until the event arrives, since the collect request runs in a
                // coroutine.
                Client.Run(() => spawned.Item2 > 0);
            }
            MilitaryEvents.OnTroopsSpawned -= onSpawned;

            Assert.Equal((2, 15), spawned);
            // The task reached its own request's event but was never put in the model store.
            Assert.Null(Client.Model<PendingTask>());
        }

        [Fact]
        public void AServerErrorReachesTheCallerAndTheRequestErrorEventAndTheAnswersModelsAreStillStored()
        {
            GSError announced = null;
            CoreEvents.GSRequestErrorEvent onError = e => announced = e;
            CoreEvents.OnGSRequestrError += onError;
            // The errors fail the call, yet the resources next to them are still stored, as the
            // silver check below shows.
            GSError error = Sync("{\"errors\":[{\"code\":2,\"type\":\"queue\",\"msg\":\"Queue full\"}]," + Resources + "}");
            CoreEvents.OnGSRequestrError -= onError;

            Assert.Equal((GSError.ErrorType.SERVER, 2, "queue", "Queue full"), (error.Type, error.Code, error.Category, error.Message));
            Assert.Same(error, announced);
            Assert.Equal(120, Client.Model<Resources>().Silver);
        }

        [Fact]
        public void AnEmptyErrorListStillFailsTheRequestAsAnUnparseableError()
        {
            // An errors key with no entries still fails the call, with code -1.
            GSError error = Sync("{\"errors\":[]}");

            Assert.Equal((-1, "unparseable_error"), (error.Code, error.Category));
        }

        [Fact]
        public void AFailingRequestIsSentFourTimesThenReportedAsANetworkError503()
        {
            GSError announced = null;
            CoreEvents.GSNetworkErrorEvent onError = e => announced = e;
            CoreEvents.OnGSNetworkError += onError;
            // Every attempt gets a 500, and the client sends /get_player_state four times before
            // giving up.
            using (Listener game = new Listener((path, body) => (500, Resources)))
            {
                Client.Start(game.Url);
                Client.Call(Client.Service<GameService>().ForceSyncWithGameServer);
                Assert.Equal(4, game.Count("/get_player_state"));
            }
            CoreEvents.OnGSNetworkError -= onError;

            // The failure is announced as a network error with code 503, though the server sent
            // 500, and the body's resources are never stored.
            Assert.Equal((GSError.ErrorType.NETWORK, 503), (announced.Type, announced.Code));
            Assert.Null(Client.Model<Resources>());
        }

        [Fact]
        public void EveryGameRequestCarriesTheSessionVersionAndJsonHeaders()
        {
            using (Listener game = new Listener((path, body) => (200, "{}")))
            {
                Client.Start(game.Url);
                // Sets the session id and client version that the next request's headers carry;
                // the version header joins the platform name and this version as platform:2.0.
                Client.Service<GameService>().Initialise("s-42", "2.0", false);
                Client.Call(Client.Service<GameService>().ForceSyncWithGameServer);

                var headers = game.Requests[game.Requests.Count - 1].Headers;
                Assert.Equal("s-42", headers["X-AUTH-SESSION-ID"]);
                Assert.Equal(UnityEngine.Application.platform + ":2.0", headers["X-KOTR-VERSION"]);
                Assert.Equal("application/json", headers["Content-Type"]);
            }
        }
    }
}
