namespace BestHTTP.SignalR.Authentication
{
    /// <summary>
    /// The provider passes itself back, so one handler can serve several providers.
    /// </summary>
    public delegate void OnAuthenticationSuccededDelegate(IAuthenticationProvider provider);
    /// <summary>
    /// The reason is free text meant for logging; it is not a machine-readable code.
    /// </summary>
    public delegate void OnAuthenticationFailedDelegate(IAuthenticationProvider provider, string reason);

    /// <summary>
    /// Interface for authentication.
    /// </summary>
    public interface IAuthenticationProvider
    {
        /// <summary>
        /// It'll be called when the connection succesfully authenticated.
        /// </summary>
        event OnAuthenticationSuccededDelegate OnAuthenticationSucceded;

        /// <summary>
        /// It'll be called when the connection failed to authenticate.
        /// </summary>
        event OnAuthenticationFailedDelegate OnAuthenticationFailed;

        /// <summary>
        /// Returns true if the authentication provider requires that the connection has to be authenticated
        /// before the negotiation step (for example OAuth).
        /// </summary>
        bool IsPreAuthRequired { get; }

        /// <summary>
        /// Will be called to start the authentication process.
        /// </summary>
        void StartAuthentication();

        /// <summary>
        /// Can be used to modify every request.
        /// </summary>
        void PrepareRequest(HTTPRequest request, RequestTypes type);
    }
}
