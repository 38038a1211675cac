// Stand-in for BestHTTP's SignalR Hub (not the real library): only the type that the hub delegates name; this game uses no SignalR hub.
namespace BestHTTP.SignalR.Hubs
{
    public class Hub
    {
    }
}
