/*
 * Takes the endpoint set picked in a server selector and applies it to the client. It writes every
 * URL into the shared GameConfig, starts networking with the account, payments and platform URLs,
 * then loads the "dynamicloading" scene.
 */
using UnityEngine;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.View.DynamicLoading.UI;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Context;

namespace Belvevik.Kotr.View.LoginSequence.Mediators
{
public class ServerSelectionMediator: BaseMediator
{
    private IServerSelector _ui;
	
	public ServerSelectionMediator(IServerSelector serverSelector): base()
	{
		_ui = serverSelector;
        // The selector calls ServerSelected with all twelve values when a server is picked.
        _ui.AddServerSelectionListener(ServerSelected);
	}

    private void ServerSelected(string accountsServerUrl, string gameServerUrl, string chatServerurl, string bellmanEventurl, string paymentsServerUrl, string platformServicesUrl, string assetsUrl, string endpointsUrl, string localizationUrl, string buildVersion, string checkoutURL, string communitySupportURL)
    {
        // Each value goes to the GameConfig field that matches it. Note that communitySupportURL
        // is stored as TechnicalSupportUrl and buildVersion as Version. All of this happens before
        // the network is set up and the scene loads, so code that runs later reads the new values.
        ClientSingleton.Instance.GameConfig.GameServerUrl = gameServerUrl;
        ClientSingleton.Instance.GameConfig.ChatServerUrl = chatServerurl;
        ClientSingleton.Instance.GameConfig.BellmanEventsUrl = bellmanEventurl;
        ClientSingleton.Instance.GameConfig.AuthServerUrl = accountsServerUrl;
        ClientSingleton.Instance.GameConfig.PlatformServicesServerUrl = platformServicesUrl;
        ClientSingleton.Instance.GameConfig.AssetBundleUrl = assetsUrl;
        ClientSingleton.Instance.GameConfig.PaymentsServerUrl = paymentsServerUrl;
        ClientSingleton.Instance.GameConfig.EndpointUrl = endpointsUrl;
        ClientSingleton.Instance.GameConfig.LocalizationFilesUrl = localizationUrl;
        ClientSingleton.Instance.GameConfig.Version = buildVersion;
        ClientSingleton.Instance.GameConfig.CheckoutURL = checkoutURL;
        ClientSingleton.Instance.GameConfig.TechnicalSupportUrl = communitySupportURL;


        // Only three of the URLs are passed to the network setup; the rest are read from
        // GameConfig.
        ContextHandler.Instance.InitialiseNetwork(accountsServerUrl, paymentsServerUrl, platformServicesUrl);

        ClientSingleton.Instance.TransitionManager.LoadScene("dynamicloading", true);
    }

}
}
