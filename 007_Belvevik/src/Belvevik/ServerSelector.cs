/*
 * Server selection contract: a listener receives twelve string settings, from the accounts server
 * URL through the community URL. Because all of them are strings, argument order is the only thing
 * keeping them apart.
 */
namespace Belvevik
{
    namespace Kotr
    {
        namespace View
        {
            namespace DynamicLoading
            {
                namespace UI
                {
                    public delegate void ServerSelected(string accountsServerUrl, string gameServer,
                        string chatServer, string bellmanEvent, string paymentsServer, string gameServicesServer, string assetsUrl,
                        string endpointsUrl, string localizationURL, string buildVersion, string checkoutURL, string communityURL);
                    public interface IServerSelector
                    {
                        void AddServerSelectionListener(ServerSelected listener);
                    }
                }
            }
        }
    }
}
