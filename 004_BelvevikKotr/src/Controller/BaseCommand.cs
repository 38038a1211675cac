/*
 * Defines the skeleton every network command follows. A subclass supplies the request path and
 * body, handles the raw HTTP reply, and turns a parsed response plus errors into a response event.
 * The shared BaseNetContext holds the request maker and the base URL that paths are appended to.
 * Timeout and retry tolerances default to FAST unless a subclass overrides them.
 */
using Belvevik.Kotr.Model;
using System.Collections.Generic;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Service;
using Belvevik.Server.Core.Utils;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.Platform;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Controller
{
    public abstract class BaseCommand : Command
    {
        protected BaseNetContext context;

        abstract public string GetPath(Event evt);
        abstract public string GetRequestBody(Event evt);

        abstract protected ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger);
        abstract protected void ResponseHandler(string requestUrl, string responseBody, Dictionary<string, string> responseHeaders, string wwwError, params object[] values);

        public BaseCommand(BaseNetContext context)
        {
            this.context = context;
        }

        virtual protected RequestTimeoutTolerance GetRequestTimeoutTolerance()
        {
            return RequestTimeoutTolerance.FAST;
        }

        virtual protected RequestRetryTolerance GetRequestRetryTolerance()
        {
            return RequestRetryTolerance.FAST;
        }

        /// <summary>
        /// Takes the first space-separated token as the status code, so "404 Not Found" gives 404,
        /// while text without a leading number, such as a timeout message, falls back to 400.
        /// Callers pass only non-empty strings.
        /// </summary>
        protected int ParseUnityWWWError(string wwwError)
        {
            int parsedError = 0;
            string[] strSplit = wwwError.Split(' ');
            if (!int.TryParse(strSplit[0], out parsedError))
            {
                parsedError = 400;
            }

            return parsedError;
        }

        public class BaseNetContext
        {
            private string clientVersion;

            public RequestMaker RequestMaker { get; protected set;}
            public string BaseUrl { get; protected set; }


            protected string ClientVersion { set { clientVersion = value; } }

            public BaseNetContext(RequestMaker requestMaker, string baseUrl, string clientVersion)
            {
                RequestMaker = requestMaker;

                if (!baseUrl.EndsWith("/"))
                {
                    baseUrl += "/";
                }
                BaseUrl = baseUrl;

                ClientVersion = clientVersion;
            }
        }
    }
}
