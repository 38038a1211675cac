/*
 * Lets the user pick the backend endpoints in one of three ways: a preset read from the
 * "build-config" text resource, a custom host typed into an input, or a fixed set of local
 * addresses. Each route ends in one call to the ServerSelected delegate with twelve values in the
 * same order. Start sets up the mediator, fills the preset list and its lookup dictionary, and
 * wires the NGUI event listeners. Submenus are found by GameObject name, and the back button
 * restores the main menu. A listener must be added through AddServerSelectionListener before any
 * submission fires.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.View.DynamicLoading;
using Belvevik.Kotr.View.DynamicLoading.UI;
using Belvevik.Kotr.View.LoginSequence.Mediators;
using Belvevik.Shared.UI;
using UnityEngine;

public class ServerSelectionNGUI : MediatedUi, IServerSelector
{

    public GameObject _mainMenu;

    public UIButton _custom;

    public UIButton _presets;

    public UIButton _vagrant;

    public UIButton _cheats;

    public UIPopupList _serverList;

    public UIButton _serverListSubmit;

    public UIInput _baseUrlLabel;

    public UILabel _authUrlLabel;

    public UILabel _platformServicesUrlLabel;

    public UILabel _gameUrlLabel;

    public UILabel _chatUrlLabel;
    public UILabel _eventUrlLabel;
    public UILabel _paymentsUrlLabel;

    public UIInput _endpointsUrlInput;

    public UIInput _versionHashInput;

    public UIButton _customSubmit;

    public UIButton _resetSubmit;

    public ClientCheatsMenu _cheatsMenu;

    public UIButton _backButton;

    /// <summary>
    /// Single delegate invoked by all three submission paths; it can hold several combined
    /// handlers.
    /// </summary>
    private ServerSelected _serverSelectionListener;

    private static readonly string VAGRANT_AUTH_URL = @"https://localhost-accounts-api.studio.example:30000";

    private static readonly string VAGRANT_PLATFORM_SERVICES_URL =  @"https://localhost-accounts-api.studio.example:30000";

    private static readonly string VAGRANT_GAME_URL = @"https://localhost-game.realm-game.example:30000";

    private static readonly string VAGRANT_CHAT_URL = "localhost:8081";
    
    private static readonly string VAGRANT_EVENT_URL = "localhost:8085";

    private static readonly string VAGRANT_PAYMENTS_URL = @"https://localhost-payments-api.studio.example:30000";

    private static readonly string VAGRANT_ASSETS_URL = @"https://cdn.studio.example/dev";

    private static readonly string VAGRANT_LOCALIZATION_URL = @"https://assets.realm-game.example/localization/test";

    private static readonly string CUSTOM_AUTH_URL = @"http://{0}:5000";

    private static readonly string CUSTOM_PLATFORM_SERVICES_URL = "https://{0}:5000";

    private static readonly string CUSTOM_PAYMENTS_URL = @"https://{0}:5000";

    private static readonly string CUSTOM_GAME_URL = @"http://{0}:8000";
    
    private static readonly string CUSTOM_CHAT_URL = @"{0}:8081";

    private static readonly string CUSTOM_EVENT_URL = @"{0}:8085";
	
	/// <summary>
	/// Keyed by the top-level JSON keys, which are also the popup item strings, so PresetSubmission
	/// can look up the current selection directly.
	/// </summary>
	private Dictionary<string, GameConfig> _configs;
    
    // Use this for initialization
    private void Start ()
    {
        this._mediator = new ServerSelectionMediator(this);
        this._mediator.RegisterEvents();

        // The resource text is parsed as a JSON object, and each top-level key names one preset.
        var configs = Resources.Load ("build-config") as TextAsset;
        this._configs = new Dictionary<string, GameConfig> ();
        // Cleared so that the popup shows only keys from the config.
        this._serverList.items.Clear ();

        var jsonConfig = new JsonNode (configs.text);
        var counter = 0;


        foreach (var key in jsonConfig.keys) {
          var keyString = key.ToString ();
          var config = GameConfig.FromJson (jsonConfig.GetField(keyString));
          // Dictionary.Add throws on a repeated key, so each preset name must be unique.
          this._configs.Add (keyString, config);
          this._serverList.items.Add (keyString);

          // The first key becomes the default selection, so a preset can be submitted without the
          // user picking one.
          if (counter == 0) {
              this._serverList.selection = keyString;
          }

          counter++;
        }

        // onPress fires on both press and release with a state flag. The submenu handlers ignore
        // the flag and run twice, while the submit handlers act only on release.
        _custom.gameObject.GetComponent<UIEventListener>().onPress += this.CustomSelection;
        _presets.gameObject.GetComponent<UIEventListener>().onPress += this.PresetSelection;
        _vagrant.gameObject.GetComponent<UIEventListener>().onPress += this.VagrantSelection;
        _cheats.gameObject.GetComponent<UIEventListener>().onClick += this.CheatsSelection;

        _backButton.gameObject.GetComponent<UIEventListener>().onPress += this.BackPressed;

        _serverListSubmit.gameObject.GetComponent<UIEventListener>().onPress += this.PresetSubmission;
        _customSubmit.gameObject.GetComponent<UIEventListener>().onPress += this.CustomSubmission;

        _baseUrlLabel.gameObject.GetComponent<UIEventListener>().onInput += this.UrlChangeListener;

        _resetSubmit.gameObject.GetComponent<UIEventListener>().onClick += OnResetPrefsClick;
    }

    /// <summary>
    /// Removes every saved PlayerPrefs key and then writes the change to disk.
    /// </summary>
    public void OnResetPrefsClick(GameObject obj)
    {
        //Resets saved player preferences
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }

    #region IServerSelector Members

    public void AddServerSelectionListener (ServerSelected listener) {
    	// Removing before adding keeps a listener that is registered twice from being invoked
    	// twice.
    	this._serverSelectionListener -= listener;
        this._serverSelectionListener += listener;
	}

    #endregion

    private void CustomSelection (GameObject go, bool state)
    {
        this.ShowSubMenu("LocalServer");
    }

    private void PresetSelection(GameObject go, bool state)
    {
        this.ShowSubMenu("PresetServers");
    }

	private void VagrantSelection(GameObject go, bool state) {
		if (state) return;
		// Argument order matches PresetSubmission: auth, game, chat, event, payments, platform
		// services, assets, endpoint, localization, version, checkout, support. Here the endpoint,
		// version, checkout and support values are empty.
		this._serverSelectionListener(
			VAGRANT_AUTH_URL, VAGRANT_GAME_URL, VAGRANT_CHAT_URL, VAGRANT_EVENT_URL, VAGRANT_PAYMENTS_URL, VAGRANT_PLATFORM_SERVICES_URL, VAGRANT_ASSETS_URL,
			string.Empty,
            VAGRANT_LOCALIZATION_URL,
            string.Empty,
            string.Empty,
            string.Empty);
    }

    private void CheatsSelection(GameObject go)
    {
        this.ShowSubMenu("ClientCheatsMenu");
    }

    private void UrlChangeListener(GameObject go, string text)
    {
        // Every "|" in the typed text is removed before it is substituted into the templates.
        var baseUrl = this._baseUrlLabel.text.Replace("|", string.Empty);

        this._authUrlLabel.text = string.Format(CUSTOM_AUTH_URL, baseUrl);
        this._platformServicesUrlLabel.text = string.Format(CUSTOM_PLATFORM_SERVICES_URL, baseUrl);
        this._gameUrlLabel.text = string.Format(CUSTOM_GAME_URL, baseUrl);
        this._chatUrlLabel.text = string.Format(CUSTOM_CHAT_URL, baseUrl);
        this._eventUrlLabel.text = string.Format(CUSTOM_EVENT_URL, baseUrl);
        // The endpoint field is an editable input seeded with the game URL, so the user can change
        // it before submitting.
        this._endpointsUrlInput.text = string.Format(CUSTOM_GAME_URL, baseUrl);
        this._paymentsUrlLabel.text = string.Format(CUSTOM_PAYMENTS_URL, baseUrl);
    }

    private void PresetSubmission(GameObject go, bool state)
    {
        if (state) return;
        // The popup selection must be a key loaded in Start; the indexer throws
        // KeyNotFoundException otherwise.
        var config = this._configs [_serverList.selection];
        this._serverSelectionListener(config.AuthServerUrl, config.GameServerUrl, config.ChatServerUrl, config.BellmanEventsUrl, config.PaymentsServerUrl, config.PlatformServicesServerUrl, config.AssetBundleUrl, config.EndpointUrl, config.LocalizationFilesUrl, config.Version, config.CheckoutURL, config.TechnicalSupportUrl);
    }

    private void CustomSubmission(GameObject go, bool state) {
        if (state) return;
        // Sends whatever the labels currently show, which is the text last written by
        // UrlChangeListener. The assets and localization values come from the local constants, and
        // the checkout and support values are empty.
        this._serverSelectionListener(
            this._authUrlLabel.text,
            this._gameUrlLabel.text,
            this._chatUrlLabel.text,
            this._eventUrlLabel.text,
            this._paymentsUrlLabel.text,
            this._platformServicesUrlLabel.text,
            VAGRANT_ASSETS_URL,
            this._endpointsUrlInput.text,
            VAGRANT_LOCALIZATION_URL,
            this._versionHashInput.text,
            string.Empty,
            string.Empty
        );
    }

    private void ShowSubMenu(string id)
    {
        // GameObject.Find returns only active objects, so the named container must stay active
        // while its children are toggled.
        NGUITools.SetActiveChildren(GameObject.Find(id), true);
        this._backButton.gameObject.SetActive(true);
        this._mainMenu.SetActive(false);
    }

    private void BackPressed(GameObject go, bool state)
    {
        // Acts only while the main menu is hidden. It closes all three submenus no matter which
        // one is open.
        if (!this._mainMenu.gameObject.activeInHierarchy)
        {
            this._mainMenu.SetActive(true);
            this._backButton.gameObject.SetActive(false);
            NGUITools.SetActiveChildren(GameObject.Find("PresetServers"), false);
            NGUITools.SetActiveChildren(GameObject.Find("LocalServer"), false);
            NGUITools.SetActiveChildren(GameObject.Find("ClientCheatsMenu"), false);
        }
    }
}
