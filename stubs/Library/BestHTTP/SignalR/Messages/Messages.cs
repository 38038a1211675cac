// Stand-in for BestHTTP's SignalR messages (not the real library): only the types that the hub delegates and IHub name; this game sends no SignalR message.
namespace BestHTTP.SignalR.Messages
{
    public struct ClientMessage
    {
    }

    public sealed class MethodCallMessage
    {
    }

    public sealed class ResultMessage
    {
    }

    public sealed class FailureMessage
    {
    }

    public sealed class ProgressMessage
    {
    }
}
