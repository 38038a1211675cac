/*
 * Server-sent events connection states and the callback signatures used with an EventSource. Every
 * delegate passes the EventSource first, and OnRetryDelegate alone returns a bool.
 */
using BestHTTP.Logger;
using LegacySystem;

namespace BestHTTP.ServerSentEvents
{
    /// <summary>
    /// Initial is value 0, the default state.
    /// </summary>
    public enum States
    {
        Initial,
        Connecting,
        Open,
        Retrying,
        Closing,
        Closed
    }

    public delegate bool OnRetryDelegate(EventSource eventSource);
    public delegate void OnStateChangedDelegate(EventSource eventSource, States oldState, States newState);
    public delegate void OnMessageDelegate(EventSource eventSource, Message message);
    public delegate void OnGeneralEventDelegate(EventSource eventSource);
    public delegate void OnErrorDelegate(EventSource eventSource, string error);
    public delegate void OnEventDelegate(EventSource eventSource, Message message);
}
