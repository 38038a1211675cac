// Stand-in for BestHTTP's EventSource and Message (not the real library): only the types that the server-sent-event delegates name; this game opens no event source.
namespace BestHTTP.ServerSentEvents
{
    public class EventSource
    {
    }

    public sealed class Message
    {
    }
}
