// Stand-in for BestHTTP's AuthenticationTypes (not the real library): the kinds of HTTP authentication Credentials can name.
namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Unknown,
        Basic,
        Digest
    }
}
