/*
 * Declares the live-ops messaging contract: topic subscription calls report back through
 * string-typed CallbackContainer instances, while the two message fetches return nothing and take
 * account, session and language identifiers.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Api
{
    public interface IMessagesService
    {
        void SetSubscribedTopics(List<string> topics, CallbackContainer<string> callback);
        void UnSubscribeAllTopics(CallbackContainer<string> callback);
        void SubscribeToDefaultTopicOnly(CallbackContainer<string> callback);
        LiveOpsMessages GetMessages();
        void GetSingleLiveOpsMessage(string instanceAccountId, string masterSessionId, string langCode, string msgId);
        void GetLiveOpsMessages(string instanceAccountId, string masterSessionId, string languageCode);
    }
}
