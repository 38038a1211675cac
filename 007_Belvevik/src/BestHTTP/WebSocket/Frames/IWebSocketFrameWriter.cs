namespace BestHTTP.WebSocket.Frames
{
    /// <summary>
    /// Each implementation serialises one frame of its Type.
    /// </summary>
    public interface IWebSocketFrameWriter
    {
        WebSocketFrameTypes Type { get; }

        // Get the frame as bytes.
        byte[] Get();
    }
}
