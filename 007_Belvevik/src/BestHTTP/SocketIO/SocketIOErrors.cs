/*
 * Socket.IO error codes; UnknownTransport is value 0 and the default.
 */
namespace BestHTTP.SocketIO
{
    public enum SocketIOErrors
    {
        UnknownTransport,
        UnknownSid,
        BadHandshakeMethod,
        BadRequest,
        Internal,
        User,
    }
}
