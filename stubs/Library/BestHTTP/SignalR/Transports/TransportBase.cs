// Stand-in for BestHTTP's SignalR transports (not the real library): only the types that the transport delegate and IConnection name; this game opens no SignalR transport.
namespace BestHTTP.SignalR.Transports
{
    public enum TransportStates
    {
        Initial,
        Connecting,
        Reconnecting,
        Starting,
        Started,
        Closing,
        Closed
    }

    public abstract class TransportBase
    {
    }
}
