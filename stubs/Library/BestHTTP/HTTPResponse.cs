// Stand-in for BestHTTP's HTTPResponse (not the real library): the body of a finished request.
namespace BestHTTP
{
    public sealed class HTTPResponse
    {
        internal HTTPResponse(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }
}
