using System;

using BestHTTP.SignalR.JsonEncoders;
using BestHTTP.SignalR.Messages;
using BestHTTP.Logger;

namespace BestHTTP.SignalR.Hubs
{
    /// <summary>
    /// Invoked when the server calls a client-side method that this hub registered.
    /// </summary>
    public delegate void OnMethodCallCallbackDelegate(Hub hub, MethodCallMessage methodCall);
    /// <summary>
    /// Pairs the server result with the client message that started the call, matched by invocation
    /// id.
    /// </summary>
    public delegate void OnMethodResultDelegate(Hub hub, ClientMessage originalMessage, ResultMessage result);
    /// <summary>
    /// Raised instead of the result callback when the server reports that the invocation failed.
    /// </summary>
    public delegate void OnMethodFailedDelegate(Hub hub, ClientMessage originalMessage, FailureMessage error);
    public delegate void OnMethodProgressDelegate(Hub hub, ClientMessage originialMessage, ProgressMessage progress);

    /// <summary>
    /// The params array lets callers pass any number of method arguments without building an array
    /// themselves.
    /// </summary>
    public delegate void OnMethodCallDelegate(Hub hub, string method, params object[] args);

    public interface IHub
    {
        /// <summary>
        /// Parent connection
        /// </summary>
        Connection Connection { get; set; }

        /// <summary>
        /// Sends a message to the server.
        /// </summary>
        void Call(ClientMessage msg);

        /// <summary>
        /// Returns true if the hub sent an invocation with the given call identifier.
        /// </summary>
        bool HasSentMessageId(UInt64 id);

        /// <summary>
        /// Ends the hub's use of its connection.
        /// </summary>
        void Close();

        /// <summary>
        /// Called by the Protocol instance if it finds the MethodCallMessage's hub and method store in this hub instance.
        /// </summary>
        /// <param name="msg">Parsed method call informations.</param>
        void OnMethod(MethodCallMessage msg);

        /// <summary>
        /// Called by Protocol instances to pass parsed messages to this hub.
        /// </summary>
        /// <param name="msg">Parsed message from the server.</param>
        void OnMessage(IServerMessage msg);
    }
}
