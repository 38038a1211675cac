/*
 * Fetches the client's endpoint configuration for one build version over HTTP and turns the JSON
 * reply into an EndpointContainer. LoadConfig starts a coroutine on the client singleton, and
 * LoadEndpoints requests "<url>/<buildVersion>", parses the body through
 * EndpointContainer.LoadFromJson and hands the result to the caller's callback. The callback runs
 * once per LoadConfig call. It receives null when the URL is empty, when the download reports an
 * error or when parsing throws, so callers must treat null as failure.
 */
using System;
using System.Collections;
using Belvevik.Lumberjack;
using UnityEngine;

namespace Belvevik.Kotr.Services
{
    /// <summary>
    /// Manages loading and avaliabiliyt of endpoint urls for this client.
    /// </summary>
    public class EndpointManager
    {
        /// <summary>
        /// Universal build version to get the endpoints for.
        /// </summary>
        private string _buildVersion;

        /// <summary>
        /// Location of where to load the hashes from.
        /// </summary>
        private string _url;

        /// <summary>
        /// Only null is rejected here. An empty URL passes, and LoadEndpoints then reports null
        /// without making any request.
        /// </summary>
        public EndpointManager(string buildVersionUrl, string buildVersion)
        {
            if (buildVersionUrl == null)
            {
                throw new NullReferenceException("Build version URL cannot be null.");
            }
            if (buildVersion == null)
            {
                throw new NullReferenceException("Build version cannot be null.");
            }

            _url = buildVersionUrl;
            _buildVersion = buildVersion;
        }

        /// <summary>
        /// Starts loading of the endpoints for the app on an external url.
        /// </summary>
        public void LoadConfig(OnEndpointsLoaded callback)
        {
            ClientSingleton.Instance.StartCoroutine(LoadEndpoints(callback));
        }

        /// <summary>
        /// Because the empty-URL check comes before the first yield, that case calls back during
        /// LoadConfig itself. Every other path calls back on a later frame, after the request
        /// finishes.
        /// </summary>
        private IEnumerator LoadEndpoints(OnEndpointsLoaded callback)
        {
            if (string.IsNullOrEmpty(_url))
            {
                callback(null);
                yield break;
            }

            // For example, a URL of "cdn/endpoints" and build version "1.4" give
            // "cdn/endpoints/1.4". A trailing slash on the URL is kept as is and produces a double
            // slash.
            string fullUrl = string.Format("{0}/{1}", _url, _buildVersion);
            Logger.LogUi(LogLevel.VERBOSE, "LoadEndpoints FullUrl: " + fullUrl);

            WWW www = new WWW(fullUrl);
            yield return www;

            EndpointContainer endpoints = null;

            if (www.error == null)
            {
                string data = null;
                // Any exception from reading the text or from LoadFromJson is logged together with
                // the raw body and then swallowed, leaving endpoints null.
                try
                {
                    data = www.text;
                    endpoints = EndpointContainer.LoadFromJson(new JsonNode(data));
                }
                catch (Exception caughtException)
                {
                    Logger.LogUi(LogLevel.FATAL,
                        string.Format("Error parsing endpoint url: {0}, hash: {1},  data: {2}, error:{3}", _url,
                            _buildVersion,
                            data, caughtException.Message));
                }
            }
            else
            {
                Logger.LogUi(LogLevel.FATAL,
                    string.Format("Error downloading endpoints url: {0}, hash: {1},  error:{2}", _url, _buildVersion,
                        www.error));
            }

            // Success and both failure paths reach this single call, so the caller always hears
            // back exactly once per request.
            callback(endpoints);
        }
    }

    /// <summary>
    /// Class holding all url endpoints for this client and version.
    /// </summary>
    public class EndpointContainer
    {
        private EndpointContainer()
        {
        }

        /// <summary>
        /// Each URL is set only by LoadFromJson, because both the setters and the constructor are
        /// private.
        /// </summary>
        public string GameServer { get; private set; }
        public string AccountsUrl { get; private set; }
        public string PaymentsUrl { get; private set; }
        public string AssetsUrl { get; private set; }
        public string EventsUrl { get; private set; }
        public string LocalizationFilesUrl { get; private set; }
        public string ChatUrl { get; private set; }
        public string PlatformServicesUrl { get; private set; }
        public string CheckoutUrl { get; private set; }
        public string CommunityUrl { get; private set; }

        /// <summary>
        /// Eight fields are read unconditionally. Checkout and community are checked with HasField
        /// first and stay null when they are absent.
        /// </summary>
        public static EndpointContainer LoadFromJson(JsonNode json)
        {
            EndpointContainer container = new EndpointContainer();
            container.GameServer = json.GetField("game").str;
            container.AccountsUrl = json.GetField("accounts").str;
            container.PaymentsUrl = json.GetField("payments").str;
            container.AssetsUrl = json.GetField("assets").str;
            container.LocalizationFilesUrl = json.GetField("localization").str;
            container.ChatUrl = json.GetField("chat").str;
            container.PlatformServicesUrl = json.GetField("services").str;
            container.EventsUrl = json.GetField("events").str;
            if (json.HasField("checkout"))
            {
                container.CheckoutUrl = json.GetField("checkout").str;
            }
            if (json.HasField("community"))
            {
                container.CommunityUrl = json.GetField("community").str;
            }
            return container;
        }
    }
}
