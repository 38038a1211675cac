/*
 * Offers a one-time kingdom rename. A click checks a persisted flag and the kingdom's rename
 * count, screens the input for profanity and passes it to ChangeNameButtonMediator, which calls
 * SuccessfulNameChange on success. Until the tutorial is complete, Start polls once a second.
 * After that, ShowInfo either hides the button or, while the name still looks like a default,
 * alternates the name label with a hint. Once the flag under UserPrefs.KEY_SET_NAME is written,
 * later checks keep the button hidden.
 */
using System;
using System.Collections;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events.Platform;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class ChangeNameButton : MediatedUi {

    [SerializeField]
    private UIEventListener _listener;

    [SerializeField]
    private UILabel _infoLabel;

    [SerializeField]
    private UILabel _nameLabel;

    [SerializeField]
    private GameObject _button;

    /// <summary>
    /// Ends the FadeInOutInfo loop. The loop checks it only at the start of each cycle, so a cycle
    /// already running finishes first.
    /// </summary>
    private bool _nameHasChanged = false;
    private TutorialManager _tutorialManager;

	private void Start() {
        this._tutorialManager = ClientSingleton.Instance.TutorialManager;
        this._mediator = new ChangeNameButtonMediator(this);
        this._mediator.RegisterEvents();

        // A rename is refused if the flag is already 1. It is also refused if the flag is missing
        // but the kingdom has been renamed before, and then the flag is written so later clicks
        // skip the model lookup.
        this._listener.onClick = (GameObject go) => {
            bool canChangeName = true;
            if (UserPrefs.HasKey(UserPrefs.KEY_SET_NAME, true) && UserPrefs.GetInt(UserPrefs.KEY_SET_NAME, true) == 1) {
                canChangeName = false;
            }
            else if (!UserPrefs.HasKey(UserPrefs.KEY_SET_NAME, true) && this.GetTimesNameChanged() > 0) {
                canChangeName = false;
                UserPrefs.SetInt(UserPrefs.KEY_SET_NAME, 1, true);
                UserPrefs.Save();
            }


            if(canChangeName) {
                Utilities.ShowInputAlert(L10NUtils.Localize("player_change_name_dialog_title"),
                    L10NUtils.Localize("player_change_name_dialog_body"), L10NUtils.Localize("player_change_name_dialog_default"), 18, true, delegate(InputAlert.Action action, string input) {
                    if (action == InputAlert.Action.confirmed) {
                        // Profane input never reaches the mediator. Instead, ShowAlert shows an
                        // error after a 0.35 s delay.
                        if (!ClientSingleton.Instance.SwearFilter.ContaintsProfanity(input)) {
                            (this._mediator as ChangeNameButtonMediator).RequestNameChange(input);
                        } else {
                            this.StartCoroutine(this.ShowAlert());
                        }
                    }
                });
            } else {
                _button.SetActive(false);
            }
        };
        if (this._tutorialManager.TutorialComplete) {
            ShowInfo();
        } else {
            // Polls every second, starting after one second, until the tutorial is complete.
            InvokeRepeating("CheckIfTutorialComplete", 1, 1);
        }        
    }

    private void CheckIfTutorialComplete()
    {
        if (this._tutorialManager.TutorialComplete)
        {
            ShowInfo();
            try
            {
                if(IsInvoking("CheckIfTutorialComplete")) {
                    CancelInvoke("CheckIfTutorialComplete");
                }
                
            }
            catch (Exception e)
            {
                Belvevik.Lumberjack.Logger.LogUi(LogLevel.WARN, string.Format("Exception occurred from CancelInvoke CheckIfTutorialComplete (msg: {0})", e.Message));
            }
        }
    }
    

    /// <summary>
    /// The mediator calls this after the account service reports the new name. Persisting the flag
    /// keeps the button hidden on later checks in ShowInfo and the click handler.
    /// </summary>
    public void SuccessfulNameChange(string name) {
        this._nameHasChanged = true;
        this._button.SetActive(false);
        UserPrefs.SetInt(UserPrefs.KEY_SET_NAME, 1, true);
        UserPrefs.Save();
        this._nameLabel.text = name;
    }

    private IEnumerator ShowAlert() {
        yield return new WaitForSeconds(0.35f);
        Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("player_change_name_result_error_title"),
                           L10NUtils.Localize("player_change_name_result_error_body_invalid"));
    }

    private void ShowInfo() {
        bool canChangeName = true;
        if (UserPrefs.HasKey(UserPrefs.KEY_SET_NAME, true) && UserPrefs.GetBool(UserPrefs.KEY_SET_NAME, true)) {
            canChangeName = false;
        }
        else if (!UserPrefs.HasKey(UserPrefs.KEY_SET_NAME, true) && this.GetTimesNameChanged() > 0) {
            canChangeName = false;
            UserPrefs.SetBool(UserPrefs.KEY_SET_NAME, true, true);
            UserPrefs.Save();
        }


        if (canChangeName) {
            // The hint cycles only while the kingdom name starts with "kingdom", in any letter
            // case.
            if ((SettlementService.GetKingdomName().ToLower().StartsWith("kingdom"))
                    && _tutorialManager.TutorialComplete) {
                StartCoroutine(FadeInOutInfo());
            }
        } else {
            this._infoLabel.enabled = false;
            this._nameLabel.alpha = 1f;
            _button.SetActive(false);
        }        
    }

    /// <summary>
    /// Each cycle waits 3 s, then fades the name out and the hint in at 2 alpha per second (0.5 s
    /// each). It waits 3 s more, then swaps them back.
    /// </summary>
    private IEnumerator FadeInOutInfo() {
        this._infoLabel.enabled = true;
        this._infoLabel.alpha = 0f;
        float fadespeed = 2f;
        while (_nameHasChanged == false) {
            yield return new WaitForSeconds(3f);
            while (this._nameLabel.alpha > 0f) {
                this._nameLabel.alpha = Mathf.Max(this._nameLabel.alpha - Time.deltaTime * fadespeed, 0f);
                yield return null;
            }
            while (this._infoLabel.alpha < 1f) {
                this._infoLabel.alpha = Mathf.Min(this._infoLabel.alpha + Time.deltaTime * fadespeed, 1f);
                yield return null;
            }
            yield return new WaitForSeconds(3f);
            while (this._infoLabel.alpha > 0f) {
                this._infoLabel.alpha = Mathf.Max(this._infoLabel.alpha - Time.deltaTime * fadespeed, 0f);
                yield return null;
            }
            while (this._nameLabel.alpha < 1f) {
                this._nameLabel.alpha = Mathf.Min(this._nameLabel.alpha + Time.deltaTime * fadespeed, 1f);
                yield return null;
            }
        }
        this._infoLabel.enabled = false;
    }

    /// <summary>
    /// Reads the rename count from the Kingdom model fetched through the server context API.
    /// </summary>
    public int GetTimesNameChanged() {
        int timesNameChanged = KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().NameChangeCount;
        return timesNameChanged;
    }
}
