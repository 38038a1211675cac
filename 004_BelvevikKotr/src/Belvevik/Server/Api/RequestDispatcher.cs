/*
 * Sends HTTP requests through the context's network client and turns each response into stored and
 * broadcast models. DispatchRequest hands the response to HandleResponse, which either builds a
 * network error for a non-200 status or runs the registered parsers over the body. ProcessResult
 * then reports any error, records stats, stores and notifies the models, calls the caller's
 * callback with a success flag and finally raises the matching error event. With async JSON
 * parsing on, HandleResponse runs inside a DigitThread work handler and ProcessResult runs from
 * its completion handler. Default headers, default body data and parse-completion listeners are
 * held here and shared by all requests.
 */
using System;
using System.Collections.Generic;
using Belvevik.Server.Network;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.System;
using Belvevik.Server.Core;
using Belvevik.Server.State;
using Belvevik.Server.Events;

namespace Belvevik.Server.Api
{
    /// <summary>
    /// The core request dispatch system. Takes the passed in HttpRequest and 
    /// performs the request. 
    /// </summary>
    public class RequestDispatcher
    {
        /// <summary>
        /// Receives true only when the result carries no error, whether that error came from a
        /// non-200 status or from an error field in the body.
        /// </summary>
        internal delegate void OnResponseReceived(bool requestSuccessful);

        /// <summary>
        /// Carries the parse result, the response and the caller's callback from the async work
        /// handler to OnParseThreadComplete through the thread's data object.
        /// </summary>
        internal class ResponseThreadData
        {
            public ParserResult result;
            public HttpResponse response;
            public OnResponseReceived callback;

            internal ResponseThreadData(ParserResult result, HttpResponse response, OnResponseReceived callback)
            {
                this.result = result;
                this.response = response;
                this.callback = callback;
            }
        }

        /// <summary>
        /// Pairs a callback with the exact model types it waits for. StoreAndNotifyModel calls it
        /// at most once per response, after all models of that response are stored and notified.
        /// </summary>
        internal class ParseCompletionListener
        {
            internal List<Type> TypesToListenFor { get; set; }
            internal Action Callback { get; set; }

            /// <summary>
            /// Equality looks only at Callback, so two listeners sharing a callback count as the
            /// same listener whatever their type lists are.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }
                if (obj.GetType() != typeof(ParseCompletionListener))
                {
                    return false;
                }
                ParseCompletionListener other = (ParseCompletionListener)obj;
                return Callback == other.Callback;
            }

            public override int GetHashCode()
            {
                return Callback != null ? Callback.GetHashCode() : 0;
            }
        }

        #region constants

        private static readonly string HMAC_KEY = "HMAC";
        private static readonly string HMAC_SECRET = ":HMAC_SECRET_PLACEHOLDER:";

        #endregion

        #region properties

        internal string EncryptionKey { get; set; }

        #endregion

        #region fields

        private NetworkConfig _networkConfig;
        /// <summary>
        /// When true, parsing moves into a DigitThread work handler instead of running inside the
        /// network client's response callback.
        /// </summary>
        private bool _asyncJsonParsing;
        private ServerContext _ctx;
        private Dictionary<string, string> _defaultHeaders;
        private Dictionary<string, JsonNode> _defaultRequestData;
        private IEncoder _encoder;
        /// <summary>
        /// Listeners are kept in registration order, and no method here removes them.
        /// </summary>
        private List<ParseCompletionListener> _parseCompletionListeners;

        #endregion

        #region constructors

        /// <summary>
        /// Only stores references. The network client, parser registry and stats are looked up on
        /// the context when a request is sent or completes, so they can be set after this
        /// constructor runs.
        /// </summary>
        public RequestDispatcher(ServerContext ctx, CoreDependencies dependencies)
        {
            _ctx = ctx;
            _networkConfig = dependencies.NetworkConfig;
            _asyncJsonParsing = dependencies.AsyncJsonParsing;

            _defaultHeaders = new Dictionary<string, string>();
            _defaultRequestData = new Dictionary<string, JsonNode>();
            _parseCompletionListeners = new List<ParseCompletionListener>();
            _encoder = null;
            EncryptionKey = null;
        }

        #endregion

        #region methods

        /// <summary>
        /// A null request is rejected before anything is sent. Otherwise the callback is invoked
        /// once for each response the network client delivers, after that response's models are
        /// stored and notified.
        /// </summary>
        internal void DispatchRequest(HttpRequest request, OnResponseReceived callback)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            LogUtils.LogDebug("Dispatcher: Received request, ID={0}", request.Uid);
            _ctx.Internals.NetworkClient.ExecuteRequest(request, (HttpResponse response) =>
            {
                LogUtils.LogDebug("Dispatcher: Received response {0} for request {1}", response.ToString(), request.ToString());
                if (_asyncJsonParsing)
                {
                    DigitThread thread = new DigitThread();

                    // The parse result goes out through the ref data argument, and
                    // OnParseThreadComplete receives it as its object parameter.
                    thread.OnDoWork += (object arg, ref object data) =>
                    {
                        ParserResult result = HandleResponse(response);
                        ResponseThreadData threadData = new ResponseThreadData(result, response, callback);
                        data = threadData;
                    };

                    thread.OnCompleteByCallerContext += OnParseThreadComplete;
                    thread.DoWorkAsync(response);
                }
                else
                {
                    // Without async parsing, both parsing and processing run inside the network
                    // client's response callback.
                    ParserResult result = HandleResponse(response);
                    ProcessResult(result, response, callback);
                }
            });
        }

        /// <summary>
        /// A default header that will be set for every outgoing request, both web server and game server.
        /// </summary>
        internal void SetDefaultHeader(string key, string value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            // Null or empty values are stored as the literal "unset", so a header with this key is
            // still sent on every default game server request.
            if (string.IsNullOrEmpty(value))
            {
                value = "unset";
            }

            _defaultHeaders[key] = value;
        }

        /// <summary>
        /// Takes the Json object passed in and adds it to the globally applied request body Json, replacing any
        /// existing object with the same key. A null Json object removes the key.
        /// </summary>
        internal void SetDefaultRequestData(string key, JsonNode json) 
        {
            if (key == null)
            {
                throw new ArgumentNullException ("key");
            }

            // Passing null removes the key, and removing a key that was never set does nothing.
            if (json == null)
            {
                if (_defaultRequestData.ContainsKey(key))
                {
                    _defaultRequestData.Remove(key);
                }
                return;
            }

            _defaultRequestData [key] = json;
        }

        internal JsonNode GetDefaultRequestRoot ()
        {
            // A new root object is built on each call, so replacing or removing a key later does
            // not change roots already returned.
            JsonNode node = JsonNode.obj;
            LogUtils.LogDebug ("Dispatcher: Creating default request Json");

            foreach (KeyValuePair<string, JsonNode> pair in _defaultRequestData)
            {
                LogUtils.LogDebug ("Dispatcher: Adding node {0} to default request json.", pair.Key);
                node.AddField (pair.Key, pair.Value);
            }

            return node;
        }

        /// <summary>
        /// Creates and returns a (POST) request to the game server specific by the input path with all of the needed data.
        /// This request will include any headers and request content that has been previously set during the servers initialisation or later.
        /// </summary>
        /// <param name="path">Game server request path.</param>
        /// <returns>The created request.</returns>
        internal PostRequest GetDefaultGameServerRequest(string path)
        {
            // Every default header set so far is copied onto the new request.
            PostRequest request = new PostRequest(_networkConfig.GameServerEndpoint, path);
            foreach (string key in _defaultHeaders.Keys)
            {
                request.Headers.Add(key, _defaultHeaders[key]);
            }

            // Region Data Encrpytion
            if (_encoder != null && EncryptionKey != null)
            {
                // The HMAC header is added only when both an encoder and an EncryptionKey are
                // present. The encoder receives the secret joined with the key, together with the
                // absolute path of the request URL.
                request.Headers.Add (HMAC_KEY, _encoder.Encode(HMAC_SECRET + EncryptionKey, new Uri(request.URL).AbsolutePath));
            }

            // Add retry policy for default requests
            // As default requests are initiated by us and contain no data, we can always quickly retry
            request.RetryWaitPolicy = HttpRequest.RequestRetryTolerance.FAST;
            request.TimeoutPolicy = HttpRequest.RequestTimeoutTolerance.FAST;

            return request;
        }

        internal void RegisterParseCompletionListener(ParseCompletionListener listener) 
        {
            // Contains uses the callback-only Equals, so a second listener with the same callback
            // but different types is ignored.
            if (!_parseCompletionListeners.Contains (listener)) 
            {
                _parseCompletionListeners.Add (listener);
            }
        }

        #endregion

        /// <summary>
        /// Runs as the thread's completion handler and unpacks the data object that the work
        /// handler filled. It must only receive ResponseThreadData.
        /// </summary>
        private void OnParseThreadComplete(object data)
        {
            ResponseThreadData threadData = (ResponseThreadData)data;
            ProcessResult(threadData.result, threadData.response, threadData.callback);
        }

        /// <summary>
        /// Order matters here. The error handler and stats see the error first, models are stored
        /// and notified before the caller's callback, and the global error events fire last, after
        /// the callback has returned.
        /// </summary>
        private void ProcessResult(ParserResult result, HttpResponse response, OnResponseReceived callback)
        {
            if (result.Error != null)
            {
                _ctx.Internals.ErrorHandler.HandleError(response.Request, result.Error);
                LogUtils.LogError(string.Format("Dispatcher: Error in server response: {0}", result.Error.ToString()));
            }

            // Log Request
			_ctx.Internals.Stats.LogRequest (result.Error);

            // A network error result has null Entries, so this call stores and notifies nothing
            // for it.
            StoreAndNotifyModel(result, response);
            callback(result.Error == null);

            if (result.Error != null)
            {
                // Only SERVER and NETWORK errors raise an event. Any other error type is reported
                // only through the error handler, the stats and the callback.
                switch (result.Error.Type)
                {
                    case GSError.ErrorType.SERVER:
                        CoreEvents.TriggerGSRequestError(result.Error);
                        break;
                    case GSError.ErrorType.NETWORK:
                        CoreEvents.TriggerGSNetworkError(result.Error);
                        break;
                }
            }
        }

        /// <summary>
        /// Checks the validity of the response, reports any errors and initiates the parse and store process for models.
        /// </summary>
        private ParserResult HandleResponse(HttpResponse response)
        {
            ParserResult result = null;
            // Any status other than 200, including other 2xx codes, becomes a NETWORK error that
            // carries the status as Code and the raw body as Message. No models are produced and
            // the body is not parsed.
            if (response.ResponseCode != 200)
            {
                LogUtils.LogDebug("Dispatcher: Error detected, code = {0}, body = {1}", response.ResponseCode, response.Body);
                result = new ParserResult
                {
                    Entries = null,
                    Error = new GSError
                    {
                        Type = GSError.ErrorType.NETWORK,
                        Code = response.ResponseCode,
                        Message = response.Body,
                        Category = ""
                    }
                };
            }
            else
            {
                // A 200 body is parsed as JSON and run through the context's parser registry,
                // which can still return a server error alongside models.
                JsonNode rootJson = new JsonNode(response.Body);
                LogUtils.LogDebug("Dispatcher: Running parsers");
                result = _ctx.Internals.Parsers.RunParsers(rootJson);
                LogUtils.LogDebug("Dispatcher: Parsing successful, parsed {0} model(s)", result.Entries.Count);
            }

            return result;
        }

        /// <summary>
        /// Places the model into the registry if the model is not volatile. The <code>Action</code> property determines
        /// how the model will be handled. If it is then placed in the PUT registry, it will replace any older model
        /// currently in its spot.
        /// 
        /// The models are then notified to any block of services that has registered to listen for updates to them, if the
        /// model action is not for volatility. 
        /// </summary>
        private void StoreAndNotifyModel(ParserResult result, HttpResponse response)
        {
            // Storing, listener matching, notification and listener callbacks happen in separate
            // passes, so every model of the response is in the registry before any listener is
            // told.
            Dictionary<string, GSModel> entries = result.Entries;
            List <ParseCompletionListener> matchedListeners = new List<ParseCompletionListener>();

            if (entries != null)
            {
                foreach (string key in entries.Keys)
                {
                    GSModel model = entries[key];
                    StoreModel(response.Request.Uid, model);

                    foreach (ParseCompletionListener listener in _parseCompletionListeners) 
                    {
                        // Matching uses the model's exact runtime type, so a listener for a base
                        // type is not triggered by a subclass. Each listener is collected once
                        // even if several models match it.
                        if (listener.TypesToListenFor.Contains(model.GetType())
                            && !matchedListeners.Contains (listener)) 
                        {
                            matchedListeners.Add(listener);
                        }
                    }
                }

                // Notifications follow the models' own sort order, not the dictionary's key order,
                // so GSModel has to be comparable for this Sort to succeed.
                List<GSModel> sortedModels = new List<GSModel>(entries.Values);
                sortedModels.Sort();
                
                foreach (GSModel model in sortedModels)
                {
                    NotifyModel(model);
                }

                // Listener callbacks run last, once per response, after every notification.
                foreach (ParseCompletionListener listener in matchedListeners)
                {
                    listener.Callback();
                }
            }
        }

        private void StoreModel (string requestId, GSModel model)
        {
            LogUtils.LogDebug("Dispatcher: Handling model: {0}, Action: {1}", model.GetType(), model.Action.ToString());
            // STORE and STORE_AND_NOTIFY models go into the main registry. A model that one of
            // them replaces is handed back to the model pools for reuse.
            if (model.Action == GSModel.ModelAction.STORE || model.Action == GSModel.ModelAction.STORE_AND_NOTIFY)
            {
                GSModel replacedModel = _ctx.Api.Models.PutModel<GSModel>(model);
                if (replacedModel != null)
                {
                    LogUtils.LogDebug("Dispatcher: Older model replaced, trying to recycle");
                    _ctx.Internals.ModelPools.ReturnBack(replacedModel);
                }
            }

            // VOLATILE models are kept under the request's Uid instead. A NOTIFY-only model is not
            // stored at all.
            if (model.Action == GSModel.ModelAction.VOLATILE)
            {
                LogUtils.LogDebug("Dispatcher: Storing new model in volatile storage with key {0}: {1}", requestId, model.GetType());
                _ctx.Api.Models.StoreVolatile(requestId, model);
            }
        }

        private void NotifyModel (GSModel model)
        {
            // Only NOTIFY and STORE_AND_NOTIFY models reach the registry's listeners, so STORE and
            // VOLATILE models trigger no notification.
            if (model.Action == GSModel.ModelAction.NOTIFY || model.Action == GSModel.ModelAction.STORE_AND_NOTIFY)
            {
                LogUtils.LogDebug("Dispatcher: Notifying listeners of new model: {0}", model.GetType());
                _ctx.Api.Models.NotifyModel(model);
            }
        }
    }
}
