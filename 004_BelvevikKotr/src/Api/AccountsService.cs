/*
 * Declares the account service contract and a callback delegate that hands back a UserAccount
 * together with a list of KOTRError values.
 */
using System.Collections.Generic;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Api
{
    public delegate void AccountsResponseHandler(UserAccount userAccount, List<KOTRError> errors);
    
    public interface IAccountsService 
    {
        void TrackSession();
        void ResetAccountDetails();
        void ClearHandlers();
        UserAccount GetUserAccount();
        void ChangeName(string newName);
        void OverrideUrl(string url);
    }
}
