// Stand-in for BestHTTP's HTTPManager (not the real library): runs requests on .NET's HttpClient and hands their callbacks to the main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>
    /// Callbacks of requests and web sockets finish on worker threads; they are queued here and
    /// run from OnUpdate, which the HTTPUpdateDelegator component calls once per frame on the
    /// main thread.
    /// </summary>
    public static class HTTPManager
    {
        private static readonly Queue<Action> _mainThreadQueue = new Queue<Action>();
        private static HTTPUpdateDelegator _delegator;

        internal static readonly HttpClient Client = new HttpClient();

        public static HTTPRequest SendRequest(HTTPRequest request)
        {
            Setup();
            request.Start();
            return request;
        }

        /// <summary>
        /// Creates the per-frame hook on first use; call from the main thread.
        /// </summary>
        internal static void Setup()
        {
            if (_delegator == null)
            {
                GameObject go = new GameObject("HTTP Update Delegator");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _delegator = go.AddComponent<HTTPUpdateDelegator>();
            }
        }

        internal static void RunOnMainThread(Action action)
        {
            lock (_mainThreadQueue)
            {
                _mainThreadQueue.Enqueue(action);
            }
        }

        /// <summary>
        /// Runs every callback queued so far, in the order they were queued.
        /// </summary>
        public static void OnUpdate()
        {
            while (true)
            {
                Action action;
                lock (_mainThreadQueue)
                {
                    if (_mainThreadQueue.Count == 0)
                    {
                        return;
                    }
                    action = _mainThreadQueue.Dequeue();
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    /// <summary>
    /// The per-frame hook of HTTPManager.
    /// </summary>
    public sealed class HTTPUpdateDelegator : MonoBehaviour
    {
        private void Update()
        {
            HTTPManager.OnUpdate();
        }
    }
}
