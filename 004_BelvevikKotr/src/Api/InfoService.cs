/*
 * Declares a generic per-user info cache contract: requests answer through a callback carrying the
 * user id and the info, callbacks can be cleared or accepted again, and entries can be added
 * directly.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Controller;

namespace Belvevik.Kotr.Api
{
    public delegate void InfoRecievedCallback<I>(string userId, I info);

    public interface IInfoService<I>
    {
        void Request(string user_id, InfoRecievedCallback<I> callback, bool forceFresh = false);
        void ClearCallbacks(bool stopAcceptingCallbacks);
        void AcceptCallbacks();
        void ClearCache();
        void AddExplicit(string key, I info);
    }
}
