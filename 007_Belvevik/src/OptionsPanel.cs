/*
 * Drives the settings window: it shows a grid of category badges and, once a badge is picked, the
 * rows of that category, all built from the client's SettingsModel. Each view is rebuilt from
 * scratch. The holder is cleared, prefabs are requested through an AsyncInstantiator and awaited,
 * then each instance is placed and given its data; currentCategory and index are the state shared
 * between these passes. Badges and rows are filtered by predicate functions named in the model,
 * which DelegateSupport runs by name against this panel. Row widgets call back into the public
 * methods below to read and write preferences, account state and language, and account and name
 * actions go through the OptionWindowMediator created in InitUIFromCache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.Client.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.SettingsModel;
using LitJson;




public class OptionsPanel : MediatedUi , IUIManaged
{
    // Custom stuff for the options panel
    [Serializable]
    public class WidgetData
    {
        /// <summary>
        /// Bundle handed to each row widget's SetData: the panel to call back into and the model
        /// row the widget renders.
        /// </summary>
        public OptionsPanel CallbackTarget;
        public BaseSettingsRowItem ModelData;
    }

    public UILabel version;
    public UILabel label;

    public UIEventListener returnButton;
    public UIEventListener closeButton;

    public GameObject holder;

    /// <summary>
    /// Assigned in Start from ClientSingleton; ShowCategoryTiles keeps waiting while this is still
    /// null.
    /// </summary>
    SettingsModel model;

    /// <summary>
    /// Empty means the badge grid is shown; otherwise it is the key into model.Categories for the
    /// open category.
    /// </summary>
    string currentCategory = string.Empty;

    /// <summary>
    /// Row counter for vertical placement in ShowCategory; reset to 0 before each rebuild so rows
    /// start at the top.
    /// </summary>
    int index = 0;

    /// <summary>
    /// Registers these action and function shapes with DelegateSupport once per type, before any
    /// panel instance exists; ShouldSpawnCategory and ShouldSpawnItem use DelegateSupport to run
    /// this class's methods by name.
    /// </summary>
    static OptionsPanel()
    {
        DelegateSupport.RegisterActionType<OptionsPanel, string>();
        DelegateSupport.RegisterActionType<OptionsPanel, string, float>();
        DelegateSupport.RegisterActionType<OptionsPanel, string, int>();
        DelegateSupport.RegisterActionType<OptionsPanel, string, string>();
        DelegateSupport.RegisterActionType<OptionsPanel, string, bool>();
        DelegateSupport.RegisterActionType<OptionsPanel, string, bool, int>();
        DelegateSupport.RegisterFunctionType<OptionsPanel, string, float>();
        DelegateSupport.RegisterFunctionType<OptionsPanel, string>();
        DelegateSupport.RegisterFunctionType<OptionsPanel, bool>();
        DelegateSupport.RegisterFunctionType<OptionsPanel, bool, string>();
        DelegateSupport.RegisterFunctionType<OptionsPanel, string, string>();
    }

    public void InitUIFromCache(params object[] args)
    {
        // LogOutClicked, SignOutClicked and ChangeNameClicked cast _mediator to
        // OptionWindowMediator, so they rely on this having run first.
        _mediator = new OptionWindowMediator(this);
        _mediator.RegisterEvents();
    }

    public void ShowUI(Belvevik.StateManager.API.OnAnimationCompleted callback)
    {
    }

    public void HideUI(Belvevik.StateManager.API.OnAnimationCompleted callback)
    {
    }

    public void ReturnUIToCache()
    {
        RemoveMediator();
    }

    void OnEnable()
    {
        // Unsubscribing before subscribing means repeated enables, plus the same pair in Start,
        // leave a single handler attached.
        UIStateManagerEvents.OnUIHiddenDelegate -= HandleOnUIHidden;
        UIStateManagerEvents.OnUIHiddenDelegate += HandleOnUIHidden;
        // Every enable starts back at the category grid with an empty holder.
        Utilities.RemoveChildren(holder);
        index = 0;
        currentCategory = string.Empty;
        // Unity runs OnEnable before the first Start, so model may still be null here; the
        // coroutine waits for it.
        StartCoroutine(ShowCategoryTiles());
    }

    void OnDisable()
    {
        // Detached while disabled so hidden-UI events do not rebuild an inactive panel.
        UIStateManagerEvents.OnUIHiddenDelegate -= HandleOnUIHidden;
    }

    /// <summary>
    /// Rebuilds the current view: it clears the holder and the row counter, then shows the badge
    /// grid when no category is open, or the open category's rows otherwise.
    /// </summary>
    void RefreshUI()
    {
        version.text = ClientSingleton.Instance.KotrBundleVersion;
        Utilities.RemoveChildren(holder); 
        index = 0;
        if (currentCategory == string.Empty)
        {
            StartCoroutine(ShowCategoryTiles());
        }
        else
        {
            StartCoroutine(ShowCategory(currentCategory));
        }
    }

    /// <summary>
    /// Refreshes when another UI is hidden and this window ends up on top, so values changed in a
    /// popup opened from here are read again.
    /// </summary>
    private void HandleOnUIHidden(string resourceId, string uiOnTopResourceId)
    {
        if (!String.IsNullOrEmpty(uiOnTopResourceId) && uiOnTopResourceId == "OptionsWindow")
        {
            RefreshUI();
        }

    }

    void Start()
    {
        ClientSingleton client = ClientSingleton.Instance;
        UnityLogHandler.Init();
        version.text = client.KotrBundleVersion;

        UIStateManagerEvents.OnUIHiddenDelegate -= HandleOnUIHidden;
        UIStateManagerEvents.OnUIHiddenDelegate += HandleOnUIHidden;

        // ShowCategoryTiles polls this field, so this assignment is what lets the first grid build
        // go ahead.
        model = ClientSingleton.Instance.SettingsModel;

        // Going back clears the open category, so RefreshUI shows the badge grid again.
        returnButton.onClick += 
            delegate (GameObject go) {
                currentCategory = string.Empty;
                RefreshUI();
            };

        closeButton.onClick +=
            delegate (GameObject go) {
                ClientSingleton.Instance.UIStateManager.HideUI(gameObject);
            };
    }
    
    /// <summary>
    /// Builds the badge grid in two passes. The first requests one CategoryBadge per visible root
    /// category; after the async instantiation finishes, the second pops them in the same order and
    /// lays them out left to right, wrapping to new rows.
    /// </summary>
    IEnumerator ShowCategoryTiles()
    {
        // Waits frame by frame until Start has set the model and it has root categories; an empty
        // list keeps this loop waiting.
        while (model == null || model.RootCategories.Count == 0)
        {
            yield return null;
        }

        label.text = L10NUtils.Localize("settings_title");			
		// Hidden on the grid, since there is no level above it.
		returnButton.gameObject.SetActive(false);

        AsyncInstantiator spawner = new AsyncInstantiator();
        foreach (RootCategory cat in model.RootCategories)
        {
            if (ShouldSpawnCategory(cat))
            {
                spawner.RequestPrefab("CategoryBadge", holder.transform);                    
            }
        }

        yield return StartCoroutine(spawner.InstantiateAsync());

        // Tiles are 131 units square, laid out from a first position of (11, -21).
        int y = -21, x = 11, w = 131, h = 131;
        
        // The clip range's z component is taken as the available width for wrapping.
        float screenW = holder.transform.GetComponent<UIPanel>().clipRange.z;

        foreach (RootCategory cat in model.RootCategories)
        {
            // Runs the same predicates as the first pass, so one badge is popped for each one
            // requested; the go check skips a null result.
            if (ShouldSpawnCategory(cat))
            {
                GameObject go = spawner.PopInstantiated("CategoryBadge");
                if (go)
                {
                    go.transform.parent = holder.transform;
                    go.transform.localPosition = new Vector3(x, y, -1);
                    go.transform.localScale = Vector3.one;

                    CategoryBadge badge = go.GetComponent<CategoryBadge>();

                    badge.SetData(cat, this);
                    // Advances while another full tile still fits after this one. For example,
                    // with width 500, x goes 11 → 142 → 273; then 273 + 262 = 535 is not below
                    // 500, so the next tile wraps to x = 11, y = -152, giving three tiles per row.
                    if (x + (w*2) < screenW)
                    {
                        x += w;
                    }
                    else
                    {
                        y -= h;
                        x = 11;
                    }
                }
            }
        }

        // Runs after every child is placed, so the draggable panel's bounds and scroll position
        // take the new content into account.
        holder.transform.GetComponent<UIDraggablePanel>().SetBoundsMinToZeroY();
        holder.transform.GetComponent<UIDraggablePanel>().ResetPosition();
        holder.transform.GetComponent<UIDraggablePanel>().RestrictWithinBounds(true);
    }

    /// <summary>
    /// ANDs the results of all predicate functions without short-circuiting, so each one runs even
    /// after a false. Each must return a bool or the cast throws, and a null predicate list yields
    /// true.
    /// </summary>
    bool ShouldSpawnCategory(RootCategory itemData)
    {
        bool shouldSpawn = true;

        // Evaluate any predicate functions, if all evaluate true, then show item (default for no predicate functions)
        if (itemData.PredicateFunctions != null)
        {
            foreach (BaseSettingsRowItem.FunctionDefinition funcDef in itemData.PredicateFunctions)
            {
                bool val = (bool)DelegateSupport.InvokeStaticCompiledFunction(this,
                                                                      funcDef.FunctionName,
                                                                      funcDef.Arguments);
                shouldSpawn &= val;
            }
        }

        return shouldSpawn;
    }

    /// <summary>
    /// Same evaluation as ShouldSpawnCategory, applied to one row of a category.
    /// </summary>
    bool ShouldSpawnItem(BaseSettingsRowItem itemData)
    {
        bool shouldSpawn = true;

        // Evaluate any predicate functions, if all evaluate true, then show item (default for no predicate functions)
        if (itemData.PredicateFunctions != null)
        {
            foreach (BaseSettingsRowItem.FunctionDefinition funcDef in itemData.PredicateFunctions)
            {
                bool val = (bool)DelegateSupport.InvokeStaticCompiledFunction(this,
                                                                      funcDef.FunctionName,
                                                                      funcDef.Arguments);
                shouldSpawn &= val;
            }
        }

        return shouldSpawn;
    }

    /// <summary>
    /// Builds one category's rows with the same request, await and pop pattern as
    /// ShowCategoryTiles. There is no wait loop here, so model must already be set and category
    /// must name an entry in model.Categories.
    /// </summary>
    IEnumerator ShowCategory(string category)
    {
        InstantiationManager test = ClientSingleton.Instance.InstantiationManager;
        AsyncInstantiator spawner = new AsyncInstantiator();
        returnButton.gameObject.SetActive(true);
        label.text = L10NUtils.Localize(model.Categories[category].CategoryTitleString);

        foreach (BaseSettingsRowItem itemData in model.Categories[category].Items)
        {            
            if (ShouldSpawnItem(itemData))
            {
                // Requests each row by its own prefab name, so different row types can sit in one
                // list; the later pops match by the same name.
                spawner.RequestPrefab(itemData.PrefabName, holder.transform);
            }
        }
        
        yield return StartCoroutine(spawner.InstantiateAsync());

        foreach (BaseSettingsRowItem itemData in model.Categories[category].Items)
        {
            if (ShouldSpawnItem(itemData))
            {
                GameObject go = spawner.PopInstantiated(itemData.PrefabName);
                if (go)
                {
                    go.transform.parent = holder.transform;
                    // Stacks rows 61 units apart: index 0 at y = 0, index 1 at -61, index 2 at
                    // -122; the counter advances only for placed rows.
                    go.transform.localPosition = new Vector3(0, -61 * index++, 0);
                    go.transform.localScale = Vector3.one;

                    // Row prefabs need an IScrollWidget component; without one, widget is null and
                    // SetData throws.
                    IScrollWidget widget = (IScrollWidget)go.GetComponent(typeof(IScrollWidget));
                    WidgetData data = new WidgetData();
                    data.CallbackTarget = this;
                    data.ModelData = itemData;
                    widget.SetData(data);
                }
            }
        }

        holder.transform.GetComponent<UIDraggablePanel>().SetBoundsMinToZeroY();
        holder.transform.GetComponent<UIDraggablePanel>().ResetPosition();
        holder.transform.GetComponent<UIDraggablePanel>().RestrictWithinBounds(true);
    }

    /// <summary>
    /// Opening a category is just setting currentCategory and rebuilding.
    /// </summary>
    public void CategoryBadgeClicked(string catName)
    {
        currentCategory = catName;
        RefreshUI();
    }

    // Options Window methods called by widgets...

    public void LogOutClicked()
    {
        (_mediator as OptionWindowMediator).ResetAccount();
        // Resets the account through the mediator, then goes to the dynamicloading scene with the
        // auto-sign-out flag set; SignOutClicked takes the same steps.
        Dictionary<string, object> args = new Dictionary<string, object>(1);
        args.Add(DynamicLoadingNGUI.AUTO_SIGN_OUT_ARG, true);
        ClientSingleton.Instance.TransitionManager.LoadSceneWithArgs(
            "dynamicloading",
            false,
            args,
            false,
            false,
            null);
    }

    public void SaveGameClicked()
    {
        // When this popup is hidden with the options window on top, HandleOnUIHidden refreshes the
        // panel.
        ClientSingleton.Instance.UIStateManager.ShowUI(ClientSingleton.Instance.UIStateManager.InstantiateUI("InGameSignInPopup"));
    }

    public void ResetGameClicked()
    {
    }

    public void ChangeNameClicked()
    {
        // Opens a text prompt, and only a confirmed entry is checked. Input the swear filter
        // accepts goes to the mediator as a name-change request, flagged input leads to the error
        // alert, and a cancel does nothing.
        Utilities.ShowInputAlert(
            L10NUtils.Localize("player_change_name_dialog_title"),
            L10NUtils.Localize("player_change_name_dialog_body"),
            L10NUtils.Localize("player_change_name_dialog_default"),
            18,
            true,
            delegate(InputAlert.Action action, string input) 
            {
                // If the alert was confirmed successfully... 
                if (action == InputAlert.Action.confirmed)
                {
                    if (!ClientSingleton.Instance.SwearFilter.ContaintsProfanity(input))
                    {
                        (_mediator as OptionWindowMediator).RequestNameChange(input);
                    }
                    else
                    {
                        StartCoroutine(ShowRenameErrorAlert());
                    }
                }
            });
    }

    /// <summary>
    /// After refreshing, storing KEY_SET_NAME makes AllowedToChangeName return false from then on.
    /// </summary>
    public void SetName(string userName) 
    {
        RefreshUI();
        UserPrefs.SetBool(UserPrefs.KEY_SET_NAME, true, true);
    }

    /// <summary>
    /// Closes the InputDialog still on the UI stack once the rename error alert is dismissed,
    /// whichever action was taken.
    /// </summary>
    public void AlertDismissedCallback(Alert.Action action)
    {
        ClientSingleton.Instance.UIStateManager.HideUI(ClientSingleton.Instance.UIStateManager.GetFromStack("InputDialog"));
    }

    IEnumerator ShowRenameErrorAlert()
    {
        // Waits 0.35 seconds of scaled game time before showing the error alert.
        yield return new WaitForSeconds(0.35f);

        Utilities.ShowAlert(
            Alert.AlertType.confirmOnly,
            L10NUtils.Localize("player_change_name_result_error_title"),
            L10NUtils.Localize("player_change_name_result_error_body_invalid"),
            AlertDismissedCallback,
            0L,
            true);
    }

    public string GetPlayerName()
    {
        return SettlementService.GetKingdomName();
    }

    public bool AllowedToChangeName()
    {
        // Needs both the settlement service's permission and no stored KEY_SET_NAME flag;
        // HasChangedName looks only at the service.
        return SettlementService.AllowedToChangeName() && !UserPrefs.GetBool(UserPrefs.KEY_SET_NAME, true);
    }

    public bool HasChangedName()
    {
        return !SettlementService.AllowedToChangeName();
    }

    public void SignOutClicked()
    {
        (_mediator as OptionWindowMediator).ResetAccount();
        
        Dictionary<string, object> args = new Dictionary<string, object>(1);
        args[DynamicLoadingNGUI.AUTO_SIGN_OUT_ARG] = true;

        ClientSingleton.Instance.TransitionManager.LoadSceneWithArgs(
            "dynamicloading",
            false,
            args,
            false,
            false,
            null);
    }

    /// <summary>
    /// SignedIn and NotSignedIn are exact opposites over the same account flag.
    /// </summary>
    public bool SignedIn()
    {
        return AccountsService.GetUserAccount().IsSecuredCrossPlatform;
    }

    public bool NotSignedIn()
    {
        return !AccountsService.GetUserAccount().IsSecuredCrossPlatform;
    }

    public bool IsRuntimePlatform(string platformName)
    {
        // Compares against the RuntimePlatform enum name, case-sensitively; for example, "Android"
        // matches only when running on Android.
        return Application.platform.ToString() == platformName;
    }

    /// <summary>
    /// IsMobile, IsWSA and IsAndroidOrIOSOrWSA return fixed values whatever the device.
    /// </summary>
    public bool IsMobile()
    {
        return true;
    }

    public bool IsWSA()
    {
        return false;
    }

    public bool IsAndroidOrIOSOrWSA()
    {
        return true;
    }

    public void ViewAchievementsClicked()
    {
        ClientSingleton.Instance.ShowAchievements();
    }

    public void ViewLeaderboardsClicked()
    {
        ClientSingleton.Instance.ShowLeaderboards();
    }

    public void MobileSignInClicked()
    {
        IUIStateManager uiMgr = ClientSingleton.Instance.UIStateManager;
        // Passes the current signed-in state to InstantiateUI along with the popup name.
        GameObject go = uiMgr.InstantiateUI("IngameSocialSigninPopup", SignedIn());
        uiMgr.ShowUI(go);
    }

    /// <summary>
    /// IsNotLoggedInSocial and IsLoggedInSocial both read Unity's Social.localUser.authenticated.
    /// </summary>
    public bool IsNotLoggedInSocial()
    {
        return !Social.localUser.authenticated;
    }

    public bool IsLoggedInSocial()
    {
        return Social.localUser.authenticated;
    }

    public string GetLanguageLabel()
    {
        // The localized word for language, followed by the localized name of the current language
        // in parentheses.
        return string.Format("{0} ({1})", L10NUtils.Localize("language_word"), L10NUtils.Localize(Localization.instance.GetCurrentLanguage()));
    }

    public void SetLanguage(string language, bool val)
    {
        // Acts only when val is true and this panel's UIController is on top, so a toggle switched
        // off, or a change while another UI covers this one, shows nothing. The language changes
        // only on confirm, and only while Localization.instance exists.
        if (val && ClientSingleton.Instance.UIStateManager.IsOnTop(GetComponent<UIController>()))
        {
            Utilities.ShowAlert(Alert.AlertType.confirmOrCancel,
                L10NUtils.Localize("language_word"),
                string.Format(L10NUtils.Localize("profile_language_label") + " {0}", L10NUtils.Localize(language)),
                delegate(Alert.Action action)
                {
                    if (action == Alert.Action.confirmed && Localization.instance != null)
                    {
                        ClientSingleton.Instance.LanguageManager.SetLanguage(language, true, true);
                    }
                },
                0L,
                false);
        }   
    }

    public bool GetLanguage(string language)
    {
        // True when the given language code equals the current one.
        return Localization.instance.GetCurrentLanguage() == language;
    }

    public void OpenSupport()
    {
        UserAccount account = AccountsService.GetUserAccount();
        string url = ClientSingleton.Instance.GameConfig.CommunityURL;
        // Appends the session id as the query string to the community URL.
        url += "?sid=" + account.MasterSessionId;

        string loadingMessage = string.IsNullOrEmpty(url) ? L10NUtils.Localize("contact_support") : string.Empty;
        Application.OpenURL(url);
    }

    public void OpenUrl(string url, bool withSessionId)
    {
        UserAccount account = AccountsService.GetUserAccount();

        // A null or empty url falls back to the community URL; for example, url "X" with session
        // "S" and withSessionId true opens "X?sid=S".
        string finalUrl = string.IsNullOrEmpty(url) ? ClientSingleton.Instance.GameConfig.CommunityURL : url;
        if (withSessionId)
        {
            finalUrl += "?sid=" + account.MasterSessionId;
        }

        string loadingMessage = string.IsNullOrEmpty(url) ? L10NUtils.Localize("contact_support") : string.Empty;

        Application.OpenURL(finalUrl);
    }

    public bool IsNewPlayer()
    {
        // True once the settlement level is above 3, that is, level 4 and up.
        return SettlementService.GetLevel() > 3;
    }

    #region USER PREFS YAY
    /// <summary>
    /// The System getters and setters pass false as the last UserPrefs argument, and the Preference
    /// ones below pass true; each setter saves right after writing.
    /// </summary>
    public bool GetBoolSystem(string key)
    {
        return UserPrefs.GetBool(key, false);
    }

    public float GetFloatSystem(string key)
    {
        return UserPrefs.GetFloat(key, false);
    }

    public int GetIntSystem(string key) 
    {
        return UserPrefs.GetInt(key, false);
    }

    public void SetBoolSystem(string key, bool value)
    {
        UserPrefs.SetBool(key, value, false);
        UserPrefs.Save();			

    }

    public void SetFloatSystem(string key, float value)
    {
        UserPrefs.SetFloat(key, value, false);
        UserPrefs.Save();			

    }

    public void SetIntSystem(string key, int value)
    {
        UserPrefs.SetInt(key, value, false);
        UserPrefs.Save();			
    }
    #endregion

    #region USER PREFS YAY

    /// <summary>
    /// Same as the System accessors, but with true as the UserPrefs flag.
    /// </summary>
    public void SetIntPreference(string playerPref, int val)
    {
        UserPrefs.SetInt(playerPref, val, true);
        UserPrefs.Save();
    }

    public int GetIntPreference(string playerPref)
    {
        return UserPrefs.GetInt(playerPref, true);
    }

    public void SetFloatPreference(string playerPref, float val)
    {
        UserPrefs.SetFloat(playerPref, val, true);
        UserPrefs.Save();
    }

    public void SetBoolPreference(string playerPref, bool val)
    {
        UserPrefs.SetBool(playerPref, val, true);
        UserPrefs.Save();
    }

    public float GetFloatPreference(string playerPref)
    {
        return UserPrefs.GetFloat(playerPref, true);
    }

    public bool GetBoolPreference(string playerPref)
    {
        return UserPrefs.GetBool(playerPref, true);
    }

    #endregion

    #region Testing stuff for expansions...

    public string DomsTestFunction(float arg1, string arg2)
    {
        // Uses arg2 as the format string with arg1 as {0}; for example, "{0:F1}" and 4 give "4.0".
        return string.Format(arg2, arg1);
    }

    #endregion
}
