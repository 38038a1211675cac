using System;

using BestHTTP.SignalR.JsonEncoders;
using BestHTTP.SignalR.Messages;
using BestHTTP.SignalR.Transports;

namespace BestHTTP.SignalR
{
    /// <summary>
    /// Order follows the connection lifecycle, from Initial through negotiation to Connected, with
    /// Closed last.
    /// </summary>
    public enum ConnectionStates
    {
        Initial,
        Authenticating,
        Negotiating,
        Connecting,
        Connected,
        Reconnecting,
        Closed
    };

    /// <summary>
    /// Receives both the previous and the new state, so a handler can react to specific transitions
    /// such as Reconnecting to Connected.
    /// </summary>
    public delegate void OnStateChanged(Connection connection, ConnectionStates oldState, ConnectionStates newState);

    /// <summary>
    /// Contract that transports and hubs use to report back to their owning connection and to build
    /// its requests.
    /// </summary>
    public interface IConnection
    {
        /// <summary>
        /// JSon encoder to use when serializing objects.
        /// </summary>
        IJsonEncoder JsonEncoder { get; set; }
        
        /// <summary>
        /// Negotiation data got in the connection's first step.
        /// </summary>
        NegotiationData NegotiationResult { get; }

        /// <summary>
        /// Received messages from the server will be distributed with this call.
        /// </summary>
        void OnMessage(IServerMessage msg);

        /// <summary>
        /// Will be called by the transport after it has been connected.
        /// </summary>
        void TransportStarted();

        /// <summary>
        /// Will be called by the transport after it has been reconnected.
        /// </summary>
        void TransportReconnected();

        /// <summary>
        /// Will be called by the transport after it has been closed with an explicit Abort message.
        /// </summary>
        void TransportAborted();

        /// <summary>
        /// Called whenever the connection has to be broke permanently.
        /// </summary>
        /// <param name="reason">Reason why the connection has to be stopped.</param>
        void Error(string reason);
        
        /// <summary>
        /// Builds an Uri based on the passed type.
        /// </summary>
        /// <param name="type">Uri type</param>
        Uri BuildUri(RequestTypes type);

        /// <summary>
        /// Builds an Uri based on the passed type.
        /// </summary>
        /// <param name="type">Uri type</param>
        /// <param name="transport">If the given transport needs some additional parameters it must be pass with the transport parameter.</param>
        Uri BuildUri(RequestTypes type, TransportBase transport);

        /// <summary>
        /// Prepares an HTTP Request.
        /// </summary>
        HTTPRequest PrepareRequest(HTTPRequest req, RequestTypes type);

        /// <summary>
        /// Parses the raw data from the server, and gives back the normalized message payload.
        /// </summary>
        string ParseResponse(string responseStr);
    }

    /// <summary>
    /// Raised once the connection has reached the Closed state.
    /// </summary>
    public delegate void OnClosedDelegate(Connection connection);
    public delegate void OnConnectedDelegate(Connection connection);

    /// <summary>
    /// Runs before each request is sent, so callers can add headers or query parameters for the
    /// given request type.
    /// </summary>
    public delegate void OnPrepareRequestDelegate(Connection connection, HTTPRequest req, RequestTypes type);

    /// <summary>
    /// Carries a text reason rather than an exception, so callers can only log or show it.
    /// </summary>
    public delegate void OnErrorDelegate(Connection connection, string error);

    /// <summary>
    /// Delivers payloads that no hub claimed; data is the raw decoded object, not typed.
    /// </summary>
    public delegate void OnNonHubMessageDelegate(Connection connection, object data);
}
