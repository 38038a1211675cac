/*
 * SignalR request kinds, passed to BuildUri and PrepareRequest.
 */
namespace BestHTTP.SignalR
{
    public enum RequestTypes
    {
        Negotiate,
        Connect,
        Start,
        Poll,
        Send,
        Reconnect,
        Abort,
        Ping,
    }
}
