// Stand-in for BestHTTP's SignalR Connection (not the real library): only the type that the SignalR delegates and interfaces name; this game opens no SignalR connection.
namespace BestHTTP.SignalR
{
    public sealed class Connection
    {
    }

    /// <summary>
    /// The server's answer to the negotiation step, named by IConnection.
    /// </summary>
    public sealed class NegotiationData
    {
    }
}
