/*
 * Fetches IInfo records by id from one game-server endpoint, batching the ids and caching the
 * results. Request answers from the cache when the entry is fresh; otherwise it stores the
 * callback under the id and queues the id once. scheduleRequestIfReady starts a batch only when
 * none is in progress. delayedRequest waits 0.3 seconds, posts up to 100 queued ids and starts
 * requestTimeout, and a failure or a 10-second timeout sends the batch again through
 * ResendRequests. Results arrive through AddItems, which subclasses call from their model
 * listeners; it updates the cache and runs the waiting callbacks.
 */
using UnityEngine;
using Belvevik.Server.Core;
using Belvevik.Server.Core.Utils;
using System.Collections.Generic;
using Belvevik.Server.Api;
using Belvevik.Server.Network;
using Belvevik.Server.System;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Service
{
    using Network = Belvevik.Server.Network;
    public class InfoService<T> : GSService, IInfoService<T> where T : IInfo
    {
        /// <summary>
        /// Ids waiting to be sent, in order. Each batch is taken from the front.
        /// </summary>
        List<string> requestedIds;
        /// <summary>
        /// Copy of the batch in flight, used to resend it after a failure or a timeout.
        /// </summary>
        private List<string> resendRequestedIds;
        private int hardRequestCap = 100;

        private bool requestInProgress = false;
        /// <summary>
        /// When false, cache misses are dropped, but cache hits are still answered.
        /// </summary>
        private bool acceptCallbacks = true;

        private string _requestEndpoint;

        private Coroutine _reqTimeoutCooroutine = null;

        private ICoroutineStarter _coroutineStarter;

        private static readonly double REQUEST_TIMEOUT_MS = 10000;
        private static readonly int REQUEST_TIMEOUT_MAX_RETRY = 5;
        /// <summary>
        /// Starts at 1 for each new batch. Resends happen only while it is below
        /// REQUEST_TIMEOUT_MAX_RETRY, so a batch gets at most 4 resends (counts 1 to 4) before it
        /// is given up.
        /// </summary>
        private int _resendRequestCount;

        private Dictionary<string, T> Cache
        {
            get;
            set;
        }

        private Dictionary<string, List<InfoRecievedCallback<T>>> requests
        {
            get;
            set;
        }

        public InfoService (ServerContext context, string endpoint) : base (context)
        {
            requestedIds = new List<string> ();
            resendRequestedIds = new List<string> ();
            _resendRequestCount = 1;
            _requestEndpoint = endpoint;
            Cache = new Dictionary<string, T> (1000);
            requests = new Dictionary<string, List<InfoRecievedCallback<T>>> ();
            _coroutineStarter = context.Internals.CoroutineStarter;
        }

        /// <summary>
        /// Drops every pending callback and queued id and clears the in-progress flag. Passing true
        /// also ignores later cache misses until AcceptCallbacks is called.
        /// </summary>
        public void ClearCallbacks(bool stopAcceptingCallbacks)
        {
            acceptCallbacks = !stopAcceptingCallbacks;
            requestedIds.Clear();
            resendRequestedIds.Clear();
            requests.Clear();
            requestInProgress = false;
            _resendRequestCount = 1;
        }

        public void ClearCache(){
            if(Cache != null)
                Cache.Clear();
        }

        public void AcceptCallbacks()
        {
            acceptCallbacks = true;
        }

        public void Request (string user_id, InfoRecievedCallback<T> callback, bool forceFresh = false)
        {
            // An empty id returns without calling back.
            if (string.IsNullOrEmpty (user_id)) {
                return;
            }
            T info ;
            info = default(T);

            //If we already have the Item in the Cache
            if (Cache.TryGetValue (user_id, out info) && info.IsFresh() && !forceFresh) {
                DoCallback (user_id, info, callback);
                scheduleRequestIfReady ();
            } else 
            {
                //If we don't accept new callback
                if (!acceptCallbacks) {
                    return;
                }

                // A repeat request for a pending id only adds a callback, so the id stays queued
                // once.
                if (requests.ContainsKey (user_id)) 
                {
                    requests[user_id].Add (callback);
                    scheduleRequestIfReady ();
                } 
                else 
                {
                    List<InfoRecievedCallback<T>> requestCallbacks = new List<InfoRecievedCallback<T>> ();
                    requestCallbacks.Add (callback);
                    requests.Add (user_id, requestCallbacks);
                    requestedIds.Add (user_id);
                    scheduleRequestIfReady ();
                }
            }
        }

        /// <summary>
        /// A fresh existing entry is kept; only a missing or stale entry is replaced.
        /// </summary>
        public void AddExplicit(string key, T info)
        {
            if(!Cache.ContainsKey(key))
            {
                Cache.Add(key, info);
            }
            else if(!Cache[key].IsFresh())
            {
                Cache[key] = info;
            }
        }

        private void scheduleRequestIfReady ()
        {
            if (requestedIds.Count > 0 && !requestInProgress) {
                //Send a request to for the items
                scheduleRequest ();
            }
        }

        void scheduleRequest ()
        {
            // The retry count is reset here and not in ResendRequests, so it covers one batch
            // across all its resends.
            requestInProgress = true;
            //Kick off the Coroutine
            _resendRequestCount = 1;
            _coroutineStarter.StartCoroutine (delayedRequest());
        }

        System.Collections.IEnumerator delayedRequest ()
        {
            // The wait lets Requests made within the next 0.3 seconds join this batch.
            System.DateTime done = System.DateTime.UtcNow + System.TimeSpan.FromSeconds (0.3f);
            while (System.DateTime.UtcNow < done) {
                yield return null;
            }

            if (requestedIds.Count > 0) {
               //Send a request of at most hardRequestCap ids
                int limit = requestedIds.Count > hardRequestCap ? hardRequestCap : requestedIds.Count;
                // For example, with 250 queued ids this batch sends 100 and success removes them.
                // The remaining 150 go out when scheduleRequestIfReady next runs from Request or
                // AddItems, because this callback starts no batch itself.
                resendRequestedIds = new List<string>(requestedIds.GetRange (0, limit));

                PostRequest request = Dispatcher.GetDefaultGameServerRequest (_requestEndpoint);
                JsonNode j = Dispatcher.GetDefaultRequestRoot ();

                JsonNode uids = JsonNode.arr;
                foreach (string s in resendRequestedIds) {
                    JsonNode js = new JsonNode (JsonNode.Type.STRING);
                    js.str = s;
                    uids.Add (js);
                }
                
                j.AddField ("ids", uids);
                request.Body = j.print ();
                // limit is captured by the callback, so success removes exactly the ids this batch
                // sent from the front of the queue.
                Dispatcher.DispatchRequest (request, (requestSuccessful) => {
                    requestInProgress = false;
                    _coroutineStarter.StopCoroutine (_reqTimeoutCooroutine);
                    _reqTimeoutCooroutine = null;
                    if (!requestSuccessful) {
                        LogUtils.LogWarning ("Info Service: Request to get info failed resending requests.");
                        ResendRequests ();
                    } 
                    else
                    {
                        resendRequestedIds.Clear();
                        requestedIds.RemoveRange (0, limit);
                    }
                });

                _reqTimeoutCooroutine = _coroutineStarter.StartCoroutine (requestTimeout());
            }
        }

        System.Collections.IEnumerator requestTimeout()
        {
            System.DateTime startTime = System.DateTime.UtcNow;
            bool requestRunning = true;
            while (requestRunning)
            {
                yield return null;
                // If the dispatch callback has already ended the request, this coroutine just
                // stops.
                if (!requestInProgress) {
                    requestRunning = false;
                    resendRequestedIds.Clear();
                } else {
                    System.DateTime nowTime = System.DateTime.UtcNow;
                    System.TimeSpan timeSpan = nowTime - startTime;

                    double ts = timeSpan.TotalMilliseconds;
                    // After 10000 ms without a response, the batch is treated as failed and
                    // resent.
                    if (ts >= REQUEST_TIMEOUT_MS) {
                        requestInProgress = false;
                        ResendRequests ();
                        requestRunning = false;
                    }
                }
            }
        }

        private void ResendRequests()
        {
            // Restarts delayedRequest directly and keeps requestInProgress true, so no other batch
            // starts in the meantime.
            if (_resendRequestCount < REQUEST_TIMEOUT_MAX_RETRY && resendRequestedIds.Count > 0) {
                requestedIds.AddRange (resendRequestedIds);
                resendRequestedIds.Clear ();
                requestInProgress = true;
                _coroutineStarter.StartCoroutine (delayedRequest ());
                _resendRequestCount++;
            }
        }

        private void DoCallback (string id, T info, InfoRecievedCallback<T> callback)
        {
            // Exceptions from a callback are logged and swallowed, so the remaining callbacks and
            // items still run.
            try {

                if (callback != null)
                    callback (id, info);
            } catch (System.Exception e) {
                LogUtils.LogError ("Error thrown inside callback in InfoService (for ID: {0}), MSG: {1}", id, e.Message);
                LogUtils.LogError (e.StackTrace.ToString());
            }
        }

        protected void AddItems (Dictionary<string, T> infos)
        {
            foreach (KeyValuePair<string, T> kvp in infos) {
                //Add the item to the cache and remove it form the request queue
                if (!Cache.ContainsKey (kvp.Key)) {
                    Cache.Add (kvp.Key, kvp.Value);
                } else {
                    Cache [kvp.Key] = kvp.Value;
                }
                //Do the callbacks for all callbacks waiting on this item
                if(requests.ContainsKey(kvp.Key))
                {
                    // Iterates over a copy because callbacks may call Request and add to this id's
                    // list. Only the copied callbacks are removed afterwards.
                    List<InfoRecievedCallback<T>> thisIdRequests = new List<InfoRecievedCallback<T>> (requests [kvp.Key]);
                    foreach (InfoRecievedCallback<T> callback in thisIdRequests) {
                        DoCallback (kvp.Key, kvp.Value, callback);
                    }
                    foreach(InfoRecievedCallback<T> c in thisIdRequests)
                    {
                        requests [kvp.Key].Remove (c);
                    }

                    // Callbacks added during the loop, for example by a forceFresh Request, keep
                    // the id pending and queue it again.
                    if (requests [kvp.Key].Count == 0) {
                        requests.Remove (kvp.Key);
                    } else {
                        requestedIds.Add (kvp.Key);
                        scheduleRequestIfReady ();
                    }
                }
            }
            scheduleRequestIfReady ();
        }
    }
}
