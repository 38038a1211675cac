// Stand-in for BestHTTP's web socket frame types (not the real library): only the types that the frame writer interface and the incomplete-frame delegate name.
namespace BestHTTP.WebSocket.Frames
{
    public enum WebSocketFrameTypes : byte
    {
        Continuation = 0x0,
        Text = 0x1,
        Binary = 0x2,
        ConnectionClose = 0x8,
        Ping = 0x9,
        Pong = 0xA
    }

    public sealed class WebSocketFrameReader
    {
    }
}
