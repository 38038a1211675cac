/*
 * Tests RequestMaker through the accounts commands against a local Listener, which records each
 * request's path and headers and answers every request with the status and body the test gives it.
 * AcceptTerms starts the client with that listener as the platform, sets the game session, and
 * runs frames until the TOS_ACCEPT_RESPONSE event comes back. The tests then read the recorded
 * headers, the response's error list, or the platform and web-communication error events. Settings
 * such as MaxRetries and RequestTimeoutFast are changed after Client.Start and before the command
 * is sent.
 */
using System.Collections.Generic;
using System.Threading;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.Platform;
using Belvevik.Kotr.Model;
using Xunit;

namespace Belvevik.Tests.Requests
{
    // RequestMaker, as the accounts service's platform commands use it: the headers of a POST, retries after
    // an error or a timeout, and the check of the answer's http_code, code and msg.
    public class RequestMakerTests
    {
        // Accepts the terms through the accounts service; returns the response event's errors.
        static List<KOTRError> AcceptTerms(Listener platform)
        {
            Client.Start("http://127.0.0.1:9/game", platform.Url);
            // The session id is set before the command is sent, so the POST carries it as
            // X-AUTH-SESSION-ID.
            KotrContext.Instance.RequestMaker.GameSessionId = "s-1";
            ResponseEvent answer = null;
            // The handler is mapped before AcceptTOS, so the response event cannot arrive before
            // anything is listening for it.
            KotrContext.Instance.MapHandler("TOS_ACCEPT_RESPONSE", e => answer = (ResponseEvent)e);
            Client.Accounts.AcceptTOS();
            Assert.True(Client.Run(() => answer != null));
            return answer.ErrorList;
        }

        [Fact]
        public void APostCarriesTheApiKeySessionSignatureVersionAndFormHeaders()
        {
            using (Listener platform = new Listener((path, body) => (200, "{}")))
            {
                AcceptTerms(platform);

                // Finds the first recorded request whose path ends in /tos, which is the terms
                // acceptance.
                var headers = platform.Requests.Find(r => r.Path.EndsWith("/tos")).Headers;
                Assert.Equal("api-key", headers["X-Api-Key"]);
                Assert.Equal("1", headers["X-Suppress-Codes"]);
                Assert.Equal("application/x-www-form-urlencoded", headers["Content-Type"]);
                Assert.Equal("s-1", headers["X-AUTH-SESSION-ID"]);
                // The version header is the Unity platform name and 1.4, joined by a colon.
                Assert.Equal(UnityEngine.Application.platform + ":1.4", headers["X-KOTR-VERSION"]);
                // Only the signature's length is checked, not its value.
                Assert.Equal(43, headers["HMAC"].Length);
            }
        }

        /// <summary>
        /// In the third case http_code 200 wins over code 12, so there is no error and no event. In
        /// the second case there is no http_code, so code 16 decides.
        /// </summary>
        [Theory]
        [InlineData("{\"http_code\":400,\"code\":12,\"msg\":\"No such user\"}", 12, "USER_NOT_FOUND", "No such user")]
        [InlineData("{\"code\":16,\"msg\":\"Bad session\"}", 16, "INVALID_SESSION_ID", "Bad session")]
        [InlineData("{\"http_code\":200,\"code\":12}", 0, null, null)]
        public void TheAnswersHttpCodeComesBeforeItsCodeAndAFailingCodeBecomesThePlatformError(string reply, int code, string type, string msg)
        {
            KOTRError announced = null;
            PlatformEvents.PlatformErrorEvent onError = e => announced = e;
            PlatformEvents.OnPlatformError += onError;
            List<KOTRError> errors;
            using (Listener platform = new Listener((path, body) => (200, reply)))
                errors = AcceptTerms(platform);
            // The event is static, so the handler is removed before the next test can trigger it.
            PlatformEvents.OnPlatformError -= onError;

            // A failing answer gives exactly one error; a null list counts as none.
            Assert.Equal(code == 0 ? 0 : 1, errors == null ? 0 : errors.Count);
            Assert.Equal(code == 0 ? "none" : code + " " + type + " " + msg, announced == null ? "none" : announced.Code + " " + announced.Type + " " + announced.Message);
        }

        [Fact]
        public void AFailedGetIsRetriedAsTheSettingsSayThenReportedWithItsStatus()
        {
            KOTRError failed = null;
            Accounts.WebCommExceptionEvent onError = e => failed = e;
            Accounts.OnWebCommErrorEventOccured += onError;
            using (Listener platform = new Listener((path, body) => (503, "")))
            {
                Client.Start("http://127.0.0.1:9/game", platform.Url);
                // Two retries mean three requests in all: the first try plus two more.
                KotrContext.Instance.GameSettings.RequestMakerSettings.MaxRetries = 2;
                Client.Accounts.GetInstanceAccountsFromMasterId();
                Client.Run(() => failed != null);
                Assert.Equal(3, platform.Requests.FindAll(r => r.Path.EndsWith("/instance_accounts")).Count);
            }
            Accounts.OnWebCommErrorEventOccured -= onError;

            // The reported error's code carries the HTTP status.
            Assert.Equal(503, failed.Code);
        }

        [Fact]
        public void ARequestThatOutlastsItsTimeoutIsSentAgainThenFailsAsAClientTimeout()
        {
            KOTRError failed = null;
            Accounts.WebCommExceptionEvent onError = e => failed = e;
            Accounts.OnWebCommErrorEventOccured += onError;
            // Each answer takes 1.5 s against a 0.3 s timeout, so every attempt times out.
            using (Listener platform = new Listener((path, body) => { Thread.Sleep(1500); return (200, "{}"); }))
            {
                Client.Start("http://127.0.0.1:9/game", platform.Url);
                KotrContext.Instance.GameSettings.RequestMakerSettings.MaxRetries = 1;
                KotrContext.Instance.GameSettings.RequestMakerSettings.RequestTimeoutFast = 0.3f;
                Client.Accounts.GetInstanceAccountsFromMasterId();
                Client.Run(() => failed != null);
                // With MaxRetries 1, two requests reach the listener before the failure is
                // reported.
                Assert.Equal(2, platform.Requests.FindAll(r => r.Path.EndsWith("/instance_accounts")).Count);
            }
            Accounts.OnWebCommErrorEventOccured -= onError;

            Assert.StartsWith("Client timeout after 0.3 seconds", failed.Message);
        }
    }
}
