/*
 * Sends HTTP requests through Unity's WWW class from coroutines and delivers each result, success
 * or failure, to a caller-supplied response handler. DoPost and DoGetOnly start PostCoroutine or
 * GetOnlyCoroutine on the coroutine starter, which build the WWW, attaching session, HMAC and
 * version headers where they apply, and pass it to RetryRequestCoroutine. That coroutine polls for
 * completion, and on an error or timeout it calls RetryRequest, which rebuilds the same kind of
 * request with the retry count raised by one. Timeouts, retry waits and the retry limit come from
 * the game settings when they are loaded and from the class constants otherwise.
 */
namespace Belvevik.Kotr.Service
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using Belvevik.Kotr.Context;
    using Belvevik.Kotr.Controller;
    using Belvevik.Kotr.Events;
    using Belvevik.Kotr.Utility;
    using Belvevik.Lumberjack;
    using Server.Core.Utils;
    using Server.System;
    using UnityEngine;

    public class RequestMaker
    {
        #region Static Fields

        /// <summary>
        /// Header that carries GameSessionId; finding it already in a POST's header dictionary also
        /// tells PostCoroutine that the session and HMAC headers were added on an earlier attempt.
        /// </summary>
        private static readonly string AUTH_HEADER = "X-AUTH-SESSION-ID";

        /// <summary>
        /// Fixed JSON body given to the response handler in place of the server's text whenever a
        /// request finally fails or times out, so handlers can parse one error shape.
        /// </summary>
        private static readonly string ERROR_BODY = "{\"errors\":[{\"msg\":\"Failed to communicate with server.\",\"type\":\"general\"}]}";

        /// <summary>
        /// Retry limit used when no game settings are loaded; DoGetOnly also uses it as a starting
        /// count so that a request begins with no retries left.
        /// </summary>
        protected static readonly int MAX_RETRIES = 3;

        /// <summary>
        /// Seconds to wait before retrying after an error when no game settings are loaded; the
        /// FAST, MED and LONG tolerances map to 5, 8 and 20.
        /// </summary>
        protected static readonly float RETRY_WAIT_TIME_FAST = 5f;

        protected static readonly float RETRY_WAIT_TIME_LONG = 20f;

        protected static readonly float RETRY_WAIT_TIME_MED = 8f;

        /// <summary>
        /// Seconds a request may run before it counts as timed out when no game settings are
        /// loaded: 15, 20 and 30 for FAST, MED and LONG.
        /// </summary>
        protected static readonly float TIMEOUT_FAST = 15f;

        protected static readonly float TIMEOUT_LONG = 30f;

        protected static readonly float TIMEOUT_MED = 20f;

        /// <summary>
        /// Static, so it switches stats reporting for every RequestMaker; when set, finished
        /// requests report their byte count, retry count and a timeout flag.
        /// </summary>
        public static bool TrackWWWStats = false;

        private static readonly string VERSION_HEADER = "X-KOTR-VERSION";

        #endregion

        #region Fields

        /// <summary>
        /// Runs every coroutine of this class, including the nested retry coroutines.
        /// </summary>
        public ICoroutineStarter _monoBehaviour;

        /// <summary>
        /// Holds the already formatted platform:version string built by the GameVersion setter.
        /// </summary>
        private string _gameVersion;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Starts with an empty session, so no auth or HMAC header is sent until GameSessionId is
        /// set; the version becomes the platform name joined with 1.4.
        /// </summary>
        public RequestMaker(ICoroutineStarter monoBehaviour)
        {
            this._monoBehaviour = monoBehaviour;
            this.GameSessionId = string.Empty;

            this.GameVersion = "1.4";
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Empty means no session: PostCoroutine and GetCoroutine then skip the auth header.
        /// </summary>
        public string GameSessionId { get; set; }

        public string HmacSecretKey
        {
            get
            {
                return "HMAC_SECRET_KEY_PLACEHOLDER";
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setter prefixes the Unity platform, so setting 1.4 on Android stores Android:1.4;
        /// reading returns that combined string, which is what goes out in the version header.
        /// </summary>
        public string GameVersion
        {
            get
            {
                return this._gameVersion;
            }
            set
            {
                this._gameVersion = string.Format("{0}:{1}", Application.platform, value);
            }
        }

        /// <summary>
        /// Read on every check, so settings loaded after construction take effect; without settings
        /// it is MAX_RETRIES.
        /// </summary>
        private int MaxRetries
        {
            get
            {
                if (KotrContext.Instance.GameSettings == null)
                {
                    return MAX_RETRIES;
                }

                return KotrContext.Instance.GameSettings.RequestMakerSettings.MaxRetries;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Starts a POST with a retry count of zero; values are passed through untouched to the
        /// response handler on success.
        /// </summary>
        public void DoPost(
            string url, 
            string requestBody, 
            Dictionary<string, string> headers, 
            ResponseHandlerDelegate responseHandler, 
            RequestTimeoutTolerance requestTimeoutTolerance, 
            RequestRetryTolerance requestRetryTolerance, 
            params object[] values)
        {
            this._monoBehaviour.StartCoroutine(
                this.PostCoroutine(
                    url, 
                    requestBody, 
                    headers, 
                    responseHandler, 
                    0, 
                    requestTimeoutTolerance, 
                    requestRetryTolerance, 
                    values));

            // StartCoroutine runs PostCoroutine up to its first yield before returning, so by this
            // point the auth, HMAC and version headers have already been added to headers.
            LogUtils.LogDebug(
                "_________RequestMaker:DoPost URL: {0}, Body: {1}, headers {2}", 
                url, 
                requestBody, 
                headers.Values.ToString());
        }

        public void DoGetOnly(
            string urlWithParms, 
            ResponseHandlerDelegate responseHandler, 
            RequestTimeoutTolerance requestTimeoutTolerance, 
            RequestRetryTolerance requestRetryTolerance, 
            bool noRetries = false, 
            params object[] values)
        {
            // Starting the count at MAX_RETRIES sends the first error or timeout straight to the
            // error handler whenever MaxRetries is not larger, as when no settings are loaded.
            int retries = 0;
            if (noRetries)
            {
                retries = MAX_RETRIES;
            }
            this._monoBehaviour.StartCoroutine(
                this.GetOnlyCoroutine(
                    urlWithParms, 
                    responseHandler, 
                    retries, 
                    requestTimeoutTolerance, 
                    requestRetryTolerance, 
                    values));
        }

        /// <summary>
        /// Later requests go out without auth or HMAC headers until a new session id is set.
        /// </summary>
        public void InvalidateSession()
        {
            this.GameSessionId = string.Empty;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Maps a tolerance to seconds, using the configured values when game settings exist and
        /// the constants otherwise; an unmatched tolerance falls back to TIMEOUT_FAST in both
        /// cases.
        /// </summary>
        private float GetTimeout(RequestTimeoutTolerance tolerance)
        {
            if (KotrContext.Instance.GameSettings == null)
            {
                switch (tolerance)
                {
                    case RequestTimeoutTolerance.FAST:
                        return TIMEOUT_FAST;
                    case RequestTimeoutTolerance.MED:
                        return TIMEOUT_MED;
                    case RequestTimeoutTolerance.LONG:
                        return TIMEOUT_LONG;
                    default:
                        return TIMEOUT_FAST;
                }
            }

            switch (tolerance)
            {
                case RequestTimeoutTolerance.FAST:
                    return KotrContext.Instance.GameSettings.RequestMakerSettings.RequestTimeoutFast;
                case RequestTimeoutTolerance.MED:
                    return KotrContext.Instance.GameSettings.RequestMakerSettings.RequestTimeoutMed;
                case RequestTimeoutTolerance.LONG:
                    return KotrContext.Instance.GameSettings.RequestMakerSettings.RequestTimeoutLong;
                default:
                    return TIMEOUT_FAST;
            }
        }

        /// <summary>
        /// Same pattern as GetTimeout, but for the pause before a retry; an unmatched tolerance
        /// falls back to RETRY_WAIT_TIME_FAST.
        /// </summary>
        private float GetRetryWaitTime(RequestRetryTolerance tolerance)
        {
            if (KotrContext.Instance.GameSettings == null)
            {
                switch (tolerance)
                {
                    case RequestRetryTolerance.FAST:
                        return RETRY_WAIT_TIME_FAST;
                    case RequestRetryTolerance.MED:
                        return RETRY_WAIT_TIME_MED;
                    case RequestRetryTolerance.LONG:
                        return RETRY_WAIT_TIME_LONG;
                    default:
                        return RETRY_WAIT_TIME_FAST;
                }
            }            

            switch (tolerance)
            {
                case RequestRetryTolerance.FAST:
                    return KotrContext.Instance.GameSettings.RequestMakerSettings.RetryWaitTimeFast;
                case RequestRetryTolerance.MED:
                    return KotrContext.Instance.GameSettings.RequestMakerSettings.RetryWaitTimeMed;
                case RequestRetryTolerance.LONG:
                    return KotrContext.Instance.GameSettings.RequestMakerSettings.RetryWaitTimeLong;
                default:
                    return RETRY_WAIT_TIME_FAST;
            }
        }

        /// <summary>
        /// Reports a final failure to the handler with ERROR_BODY as the body. isDone separates the
        /// two cases: a finished request passes the WWW's error and response headers, while an
        /// unfinished one is reported as a client timeout with empty headers and a message naming
        /// the configured timeout, such as 15 seconds for FAST with no settings. The extra values
        /// are not passed in either case.
        /// </summary>
        private void HandleError(
            WWW www, 
            int retries, 
            string url, 
            Dictionary<string, string> headers, 
            RequestMethod type, 
            ResponseHandlerDelegate responseHandler, 
            RequestTimeoutTolerance requestTimeoutTolerance, 
            RequestRetryTolerance requestRetryTolerance)
        {
            if (www.isDone)
            {
                Logger.LogCommand(
                    LogLevel.WARN, 
                    string.Format(
                        "RequestMaker.HandleError | Error making HTTP {2} (for Url: {1}) : {0}", 
                        www.error, 
                        url, 
                        type.ToString()));
                Logger.LogCommand(LogLevel.WARN, "RequestMaker.HandleError | More info : " + www.text);
                responseHandler(url, ERROR_BODY, www.responseHeaders, www.error);
            }
            else
            {
                Logger.LogCommand(
                    LogLevel.WARN, 
                    string.Format("RequestMaker.HandleError | Timeout making HTTP {1} (for Url: {0})", url, type.ToString()));
                responseHandler(
                    url, 
                    ERROR_BODY, 
                    new Dictionary<string, string>(), 
                    string.Format(
                        "Client timeout after {2} seconds making HTTP {1} to : {0}", 
                        url, 
                        type.ToString(),
                        GetTimeout(requestTimeoutTolerance)));
            }
        }

        /// <summary>
        /// Builds a POST and hands it to RetryRequestCoroutine; a retry calls this again with the
        /// same headers dictionary and a higher retries count.
        /// </summary>
        private IEnumerator PostCoroutine(
            string url, 
            string requestBody, 
            Dictionary<string, string> headers, 
            ResponseHandlerDelegate responseHandler, 
            int retries, 
            RequestTimeoutTolerance requestTimeoutTolerance, 
            RequestRetryTolerance requestRetryTolerance, 
            params object[] values)
        {
            // Writes into the caller's dictionary, which retries reuse; the AUTH_HEADER check
            // keeps a retry from adding the auth and HMAC keys again, which Dictionary.Add would
            // reject with an exception.
            if (!string.IsNullOrEmpty(this.GameSessionId) && !headers.ContainsKey(AUTH_HEADER))
            {
                headers.Add(AUTH_HEADER, this.GameSessionId);
                // Encode is given HmacSecretKey joined with GameSessionId, together with the URL's
                // absolute path, which leaves out the host and the query string.
                headers.Add("HMAC", new HMACSHA256Encoder().Encode(this.HmacSecretKey + this.GameSessionId, new System.Uri(url).AbsolutePath));
            }

            if (!string.IsNullOrEmpty(this.GameVersion) && !headers.ContainsKey(VERSION_HEADER))
            {
                headers.Add(VERSION_HEADER, this.GameVersion);
            }

            var encoding = new UTF8Encoding();

            // WWW takes its headers as a Hashtable, so the dictionary is copied entry by entry.
            var tableHeaders = new Hashtable();
            foreach (var kvp in headers)
            {
                tableHeaders.Add(kvp.Key, kvp.Value);
            }

            // Makes sure the version header is in the table even when the earlier step skipped it
            // because GameVersion was empty.
            if (!tableHeaders.ContainsKey(VERSION_HEADER))
            {
                tableHeaders.Add(VERSION_HEADER, this.GameVersion);
            }
            // Supplying a body makes WWW send a POST; the request starts here, and
            // RetryRequestCoroutine only watches it.
            var www = new WWW(url, encoding.GetBytes(requestBody), tableHeaders);

            // Yielding on the nested coroutine keeps this coroutine alive until the whole attempt
            // chain, including any retries, has finished.
            yield return this._monoBehaviour.StartCoroutine(this.RetryRequestCoroutine(
                 www,
                 retries,
                 url,
                 headers,
                 requestBody,
                 responseHandler,
                 RequestMethod.POST,
                 requestTimeoutTolerance,
                 requestRetryTolerance,
                 values));
        }

        /// <summary>
        /// Plain GET with no custom headers and no body; null headers and body are passed on
        /// because the GET_ONLY retry path does not use them.
        /// </summary>
        private IEnumerator GetOnlyCoroutine(
            string urlWithParms, 
            ResponseHandlerDelegate responseHandler, 
            int retries, 
            RequestTimeoutTolerance requestTimeoutTolerance, 
            RequestRetryTolerance requestRetryTolerance, 
            params object[] values)
        {
            WWW www = null;
            www = new WWW(urlWithParms);

            yield return
                this._monoBehaviour.StartCoroutine(
                    this.RetryRequestCoroutine(
                        www, 
                        retries, 
                        urlWithParms, 
                        null, 
                        null, 
                        responseHandler, 
                        RequestMethod.GET_ONLY, 
                        requestTimeoutTolerance, 
                        requestRetryTolerance, 
                        values));
        }

        private IEnumerator RetryRequest(
            int retries, 
            string url, 
            Dictionary<string, string> headers, 
            string requestBody, 
            ResponseHandlerDelegate responseHandler, 
            RequestMethod type, 
            RequestTimeoutTolerance requestTimeoutTolerance, 
            RequestRetryTolerance requestRetryTolerance,
            params object[] values)
        {
            switch (type)
            {
                case RequestMethod.GET:
                    yield return
                        this._monoBehaviour.StartCoroutine(this.GetCoroutine(url, "", headers, responseHandler, retries + 1, requestTimeoutTolerance, requestRetryTolerance));
                    break;
                case RequestMethod.GET_ONLY:
                    yield return
                        this._monoBehaviour.StartCoroutine(
                            this.GetOnlyCoroutine(url, responseHandler, retries + 1, requestTimeoutTolerance, requestRetryTolerance));
                    break;
                case RequestMethod.POST:
                    yield return
                        this._monoBehaviour.StartCoroutine(
                            this.PostCoroutine(url, requestBody, headers, responseHandler, retries + 1, requestTimeoutTolerance, requestRetryTolerance, values));
                    break;
            }
        }

        /// <summary>
        /// Polls the WWW until it finishes or times out, then delivers success, retries, or hands
        /// the final failure to HandleError. With MaxRetries at 3, attempts carry retries 0, 1, 2
        /// and 3, and only a failure of the attempt carrying 3 reaches the handler as an error, so
        /// a request is tried at most four times.
        /// </summary>
        private IEnumerator RetryRequestCoroutine(
            WWW www, 
            int retries, 
            string url, 
            Dictionary<string, string> headers, 
            string requestBody, 
            ResponseHandlerDelegate responseHandler, 
            RequestMethod type, 
            RequestTimeoutTolerance requestTimeoutTolerance, 
            RequestRetryTolerance requestRetryTolerance,
            params object[] values)
        {
            var finished = false;
            var timer = 0.0F;
            while (!finished)
            {
                if (www.isDone)
                {
                    // An error string marks a failure even though the request finished; a null or
                    // empty one is success.
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        if (retries < MaxRetries)
                        {
                            Logger.LogCommand(
                                LogLevel.WARN, 
                                string.Format(
                                    "RequestMaker.RetryRequestCoroutine | Retrying {3} request in {2} seconds to <{0}> due to error from WWW <{1}>", 
                                    url, 
                                    www.error, 
                                    GetRetryWaitTime(requestRetryTolerance),
                                    type));
                            // The pause comes before RetryRequest, so with no settings and MED
                            // tolerance the next attempt starts 8 seconds later.
                            yield return new WaitForSeconds(GetRetryWaitTime(requestRetryTolerance));
                            yield return
                                this._monoBehaviour.StartCoroutine(
                                    this.RetryRequest(retries, url, headers, requestBody, responseHandler, type, requestTimeoutTolerance, requestRetryTolerance, values));
                        }
                        else
                        {
                            Logger.LogCommand(
                                LogLevel.WARN, 
                                string.Format(
                                    "RequestMaker.RetryRequestCoroutine | Retryed request to <{0}> <{1}> times. Now failing forever.", 
                                    url, 
                                    retries));
                            this.HandleError(www, retries, url, headers, type, responseHandler, requestTimeoutTolerance, requestRetryTolerance);
                            
                            Logger.LogCommand(LogLevel.WARN, string.Format("Breaking {0} {1} ", retries, url));
                            if (TrackWWWStats)
                            {
                                Belvevik.Kotr.Events.Stats.TriggerOnWWWRequestEndedStats(www.bytes.Length, retries, 0);
                            }
                        }
                    }
                    else
                    {
                        // On success the server text and headers reach the handler together with
                        // the extra values given to DoPost or DoGetOnly.
                        if (type == RequestMethod.POST)
                        {
                            responseHandler(url, www.text, www.responseHeaders, www.error, values);
                        }
                        else
                        {
                            responseHandler(url, www.text, www.responseHeaders, www.error, values);
                        }

                        if (TrackWWWStats)
                        {
                            Belvevik.Kotr.Events.Stats.TriggerOnWWWRequestEndedStats(www.bytes.Length, retries, 0);
                        }
                    }

                    // Leaves the polling loop once the finished request has been handled, whatever
                    // the outcome.
                    break;
                }
                // Polls every 0.02 seconds; timer sums these requested waits, and each
                // WaitForSeconds lasts at least that long, so the real time before a timeout is at
                // least the configured value. With FAST and no settings, the check first passes
                // after about 750 polls, just over 15 seconds.
                var waitTime = 0.02f;
                yield return new WaitForSeconds(waitTime);
                timer += waitTime;

                if (timer > GetTimeout(requestTimeoutTolerance))
                {
                    LogUtils.LogDebug("RequestMaker.RetryRequestCoroutine | Timeout on request to <{0}> <{1}> times.", url, retries);
                    if (retries < MaxRetries)
                    {
                        Logger.LogCommand(
                            LogLevel.WARN, 
                            string.Format("RequestMaker.RetryRequestCoroutine | Retrying request to <{0}> due to timeout.", url));
                        // Disposing abandons the unfinished request before a fresh one is built
                        // for the retry; unlike the error path, no wait comes first.
                        www.Dispose();
                        yield return
                            this._monoBehaviour.StartCoroutine(
                                this.RetryRequest(retries, url, headers, requestBody, responseHandler, type, requestTimeoutTolerance, requestRetryTolerance, values));
                    }
                    else
                    {
                        Logger.LogCommand(
                            LogLevel.WARN, 
                            string.Format(
                                "RequestMaker.RetryRequestCoroutine | Retryed request to <{0}> <{1}> times. Now failing forever.", 
                                url, 
                                retries));
                        // If the request is still unfinished here, HandleError reports it as a
                        // client timeout.
                        this.HandleError(www, retries, url, headers, type, responseHandler, requestTimeoutTolerance, requestRetryTolerance);
                        www.Dispose();
                    }
                    // Stats go out with a timeout flag of 1 once the retry chain returns or the
                    // final failure is handled; the error path sends 0, and only when it gives up.
                    if (TrackWWWStats)
                    {
                        Belvevik.Kotr.Events.Stats.TriggerOnWWWRequestEndedStats(www.bytes.Length, retries, 1);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Sends GameSessionId as the auth header when it is set, always sends the version header,
        /// and sends no HMAC; the headers argument is only handed on for retries. Because a {} body
        /// is attached, WWW sends this as a POST.
        /// </summary>
        private IEnumerator GetCoroutine(
            string url, 
            string paramString, 
            Dictionary<string, string> headers, 
            ResponseHandlerDelegate responseHandler, 
            int retries, 
            RequestTimeoutTolerance requestTimeoutTolerance, 
            RequestRetryTolerance requestRetryTolerance)
        {
            var tableHeaders = new Hashtable();
            if (!string.IsNullOrEmpty(this.GameSessionId))
            {
                tableHeaders.Add(AUTH_HEADER, this.GameSessionId);
            }

            if (!tableHeaders.ContainsKey(VERSION_HEADER))
            {
                tableHeaders.Add(VERSION_HEADER, this.GameVersion);
            }
            string emptyBody = "{}";
            var encoding = new UTF8Encoding();
            var www = new WWW(url, encoding.GetBytes(emptyBody), tableHeaders);

            yield return
                this._monoBehaviour.StartCoroutine(
                    this.RetryRequestCoroutine(www, retries, url, headers, null, responseHandler, RequestMethod.GET, requestTimeoutTolerance, requestRetryTolerance));
        }

        #endregion
    }
}
