// Stand-in for Helpshift's Unity SDK (not the real library): keeps the user, install settings and metadata it is given; no support desk stands in, so the FAQ screens show nothing and there are no unread messages.
using System.Collections.Generic;

namespace Helpshift
{
    public class HelpshiftSdk
    {
        private static HelpshiftSdk instance;

        private readonly Dictionary<string, object> metaData = new Dictionary<string, object>();
        private string userIdentifier;
        private string userName;
        private string userEmail;
        private string apiKey;

        public static HelpshiftSdk getInstance()
        {
            if (instance == null)
            {
                instance = new HelpshiftSdk();
            }
            return instance;
        }

        public void install(string apiKey, string domainName, string appId, Dictionary<string, string> config)
        {
            this.apiKey = apiKey;
        }

        public void setUserIdentifier(string identifier)
        {
            userIdentifier = identifier;
        }

        public void setNameAndEmail(string name, string email)
        {
            userName = name;
            userEmail = email;
        }

        public void updateMetaData(Dictionary<string, object> metaData)
        {
            this.metaData.Clear();
            foreach (KeyValuePair<string, object> pair in metaData)
            {
                this.metaData[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Unread support messages of the user: none, as no conversation can be started here.
        /// </summary>
        public int getNotificationCount(bool isAsync)
        {
            return 0;
        }

        public void showFAQs()
        {
        }

        public void showSingleFAQ(string questionPublishId)
        {
        }

        public void showFAQSection(string sectionPublishId)
        {
        }
    }
}
