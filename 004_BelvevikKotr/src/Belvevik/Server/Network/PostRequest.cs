/*
 * A request with a string body that HttpClient sends UTF-8 encoded.
 */
namespace Belvevik.Server.Network
{
    internal class PostRequest : HttpRequest
    {
        internal string Body { get; set; }
        public PostRequest(string url, string path) : base(url, path) { }
    }
}
