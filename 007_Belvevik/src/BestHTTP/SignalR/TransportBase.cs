/*
 * SignalR transport kinds and the delegate that reports a transport's old and new state.
 */
using BestHTTP.SignalR.Messages;

namespace BestHTTP.SignalR
{
    public enum TransportTypes
    {
        WebSocket,
        ServerSentEvents,
        LongPoll
    }
}

namespace BestHTTP.SignalR.Transports
{
    public delegate void OnTransportStateChangedDelegate(TransportBase transport, TransportStates oldState, TransportStates newState);
}
