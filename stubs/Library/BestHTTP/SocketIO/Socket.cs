// Stand-in for BestHTTP's Socket.IO socket and packet (not the real library): only the types that the Socket.IO callbacks name; this game opens no Socket.IO connection.
namespace BestHTTP.SocketIO
{
    public sealed class Socket
    {
    }

    public sealed class Packet
    {
    }
}
