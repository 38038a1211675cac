/*
 * Shows the province progression map and plays its entry animations. Start subscribes the
 * level-up, tutorial-intro, screen-size and moved-up handlers, fills the level and XP header, and
 * builds province labels. It then reads transition scene arguments to open the tutorial intro or
 * level-up dialog, clears them, and poses locks, backgrounds, marker and camera in SetStartState.
 * currentProvinceId links these steps and is -1 on the tutorial path. Later events start
 * coroutines that animate, exit the additive scene and restore the SceneSelect HUD; OnDisable
 * detaches the handlers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Events.Server;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.Server;
using Belvevik.StateManager.Client;
using Belvevik.Kotr.Model;

public class ProvinceProgression : Belvevik.Shared.UI.MediatedUi
{
	
	[SerializeField] private Camera sceneCamera;
	[SerializeField] private P_Camera cameraScript;
	[SerializeField] private P_Player playerScript;
	[SerializeField] private ProgressLine progressLine;
	/// <summary>
	/// Indexed by province number; SetStartState reads lockList[0] on the tutorial path, and
	/// RefreshUIImpl reads provinceLabelWorldPositions[i] for every band, so that list needs at
	/// least one entry per band.
	/// </summary>
	[SerializeField] private List<GameObject> lockList;
    [SerializeField] private List<Animator> bgList;
    [SerializeField] private List<GameObject> _uiAnchors;
	[SerializeField] private List<Transform> provinceLabelWorldPositions;
	[SerializeField] private GameObject labelHolder;
	[SerializeField] private UILabel levelLabel;
	[SerializeField] private UILabel experienceLabel;
	[SerializeField] private SimpleProgressBar progressBar;

	/// <summary>
	/// Cache of spawned label components, one per band; RefreshUIImpl reuses entry i when present
	/// so repeated refreshes spawn no duplicates. Inside RefreshUIImpl a local of the same name
	/// holds the band list instead.
	/// </summary>
	private List<ProvinceLabel> provinceDetails = new List<ProvinceLabel>(5);

	/// <summary>
	/// Band index the labels treat as current; set from our world id, and set to -1 on the tutorial
	/// intro path so SetStartState plays the intro poses.
	/// </summary>
	private int currentProvinceId = 0;
	/// <summary>
	/// Province used to build marker and camera animation names; only SetStartState changes it, and
	/// only for arguments above 0, so it stays 0 for province 0 and for the tutorial path.
	/// </summary>
	private int _provinceId = 0;
	private GameObject _sceneSelectHud;
	
	private void Start() {
        // An exception here is reported through RavenClient and Start carries on, so fields set
        // later in this block, such as _sceneSelectHud, can be left null. Each handler is removed
        // before being added so none is attached twice.
        try {
            LevelProgression.OnProvinceLevelupAccepted -= this.ShowUIAnchorsVisible;
            LevelProgression.OnProvinceLevelupAccepted += this.ShowUIAnchorsVisible;

            LevelProgression.OnTutorialIntroDismissed -= this.TutorialHandled;
            LevelProgression.OnTutorialIntroDismissed += this.TutorialHandled;

            //Add event handler
            Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= OnScreenSizeChange;
            Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate += OnScreenSizeChange;
            Belvevik.Kotr.Events.Server.MapEvents.OnMovedUpProvince -= this.OnMovedUpProvince;
            Belvevik.Kotr.Events.Server.MapEvents.OnMovedUpProvince += this.OnMovedUpProvince;

            ClientSingleton.Instance.UIStateManager.BackButtonEnabled = false; // in case returning to this scene when tutorial is incomplete.

            // Blockers are sized in UI units: screen pixels times the root's active scale, rounded
            // up, e.g. 1080 px at scale 1.5 gives 1620.
            float uiScale = GameObject.FindObjectOfType<UIRoot>().activeScale;
            int screenH = Mathf.CeilToInt(UnityEngine.Screen.height * uiScale);
            int screenW = Mathf.CeilToInt(UnityEngine.Screen.width * uiScale);
            ClientSingleton.Instance.UIStateManager.SetFullScreenBlockers(screenW, screenH);

            this.currentProvinceId = WorldMapService.GetOurWorldId();


            this.levelLabel.text = SettlementService.GetLevel().ToString();
            this.experienceLabel.text = string.Format("{0}: {1} / {2} ", SettlementService.GetKingdomName(), L10NUtils.LocalizeNumber(SettlementService.GetTotalXP()), L10NUtils.LocalizeNumber(SettlementService.GetLevelXPEnd())) + L10NUtils.Localize("resources_xp");
            // Share of the current level's XP band reached: start 100, end 300 and total 250 give
            // (250-100)/(300-100) = 0.75. When start, end and total are all equal the result is
            // 0/0, NaN, which becomes 0.
            float percent = (float)(SettlementService.GetTotalXP() - SettlementService.GetLevelXPStart()) / (float)(SettlementService.GetLevelXPEnd() - SettlementService.GetLevelXPStart());
            if(float.IsNaN (percent)){
            	percent = 0;
            }
            this.progressBar.Progress = percent;
            this._sceneSelectHud = GameObject.Find("SceneSelect");
        } catch(Exception ex) {
            ClientSingleton.Instance.RavenClient.CaptureException(ex);
        }

		//Show the final view first
        this.RefreshUIImpl();

        // These scene arguments pick the entry mode; all are read before ClearSceneArgs below
        // wipes them.
        Belvevik.Kotr.Services.TransitionManager tm = ClientSingleton.Instance.TransitionManager;
        // Check to see if this world exiting is the tutorial world.
        object tutorialScene = tm.GetSceneArg("tutorial_intro");
        object levelUpScene = tm.GetSceneArg("note_event");
        object levelUpNewWorldId = tm.GetSceneArg("next_world_id");
        string playAnimation = (string)tm.GetSceneArg("PlayAnimation");
        object oShowAnchors = tm.GetSceneArg("ShowUIAnchors");
        bool showAnchorsFromArg = oShowAnchors != null && (bool)oShowAnchors == true;
        this.ShowUIAnchors (showAnchorsFromArg);
        // The tutorial intro takes priority; the level-up dialog opens only when both the
        // notification and the next world id are present.
        if (tutorialScene != null) {
            // Play tutorial intro animation.
			this._sceneSelectHud.SetActive(false);
			ControllerData cData = new ControllerData();
			cData.CloseOnBgClick = false;
			cData.AutoAckNotifications = false;
			cData.IgnoreBackButton = true;
			cData.Animated = false;
			cData.TypeOfUI = UITypes.DIALOG;
			GameObject UIGo = ClientSingleton.Instance.UIStateManager.InstantiateUI("TutorialIntro", cData);
			ClientSingleton.Instance.UIStateManager.ShowUI(UIGo);
			// don't show the default first screen of the province.
			this.currentProvinceId = -1;
		} 
		else if(levelUpScene != null && levelUpNewWorldId != null) {
			// Play level up animation.

			this._sceneSelectHud.SetActive(false);
			// The level-up argument must be a Notification; an unparsable premium_currency value
			// leaves premCoins at 0.
			var levelUpNotication = (Notification)levelUpScene;
			string prem = levelUpNotication.Attributes["premium_currency"];
			int premCoins = 0; 
			Int32.TryParse(prem, out premCoins);

            // CAUTION: level in notification doesn't mean next level
			string level = levelUpNotication.Attributes[Notification.ATT_KEY_LEVEL];
			int levelInNotification = SettlementService.GetLevel();
			Int32.TryParse(level, out levelInNotification);
			
			ControllerData cData = new ControllerData();
			cData.CloseOnBgClick = false;
			cData.AutoAckNotifications = false;
			cData.IgnoreBackButton = true;
			cData.Animated = false;
			cData.TypeOfUI = UITypes.DIALOG;
            object[] param = new object[] { premCoins, levelInNotification };
			GameObject UIGo = ClientSingleton.Instance.UIStateManager.InstantiateUI("LevelupToProvince", cData, param);
			ClientSingleton.Instance.UIStateManager.ShowUI(UIGo);
		}
		// Cleared after reading so these arguments don't carry over into a later entry of the
		// scene.
		ClientSingleton.Instance.TransitionManager.ClearSceneArgs();
        bool shouldPlayAnim = !String.IsNullOrEmpty(playAnimation);
        // Any non-empty PlayAnimation value makes SetStartState play the camera entrance at once.
        this.SetStartState (currentProvinceId, shouldPlayAnim);
		return;
	}

    /// <summary>
    /// Resizes the full-screen blockers as Start does, but passes the scaled sizes without
    /// rounding; any exception is ignored.
    /// </summary>
    private void OnScreenSizeChange(ScreenInfo oldScreenInfo, ScreenInfo newScreenInfo) {
        try {
            float uiScale = GameObject.FindObjectOfType<UIRoot>().activeScale;
            ClientSingleton.Instance.UIStateManager.SetFullScreenBlockers(UnityEngine.Screen.width * uiScale, UnityEngine.Screen.height * uiScale);
        } catch (Exception ex) {

        }
    }

    private void OnMovedUpProvince() {
        this.PlayProvince(WorldMapService.GetOurWorldId());
    }

    public void PlayProvince(int provinceId) {
        this.StartCoroutine(this.PlayAnim(provinceId));
    }

    private void QuitScene() {
        ClientSingleton.Instance.TransitionManager.ExitAdditiveScene(false);
		this._sceneSelectHud.SetActive(true);
	}

	//Triggering the full animation
	IEnumerator PlayAnim( int provinceId ) {

		//Progress bar progress
		this.progressLine.ShowProvinceProgress(provinceId);

		// Timeline: progress line at once, camera pan after 1 s using a 1-based trigger (province
		// 2 fires P_03), labels redrawn after 6 s, scene exit after 9 s.
		yield return new WaitForSeconds(1f);

		//Pans to the province
		this.cameraScript.animator.SetTrigger("P_0" + (provinceId + 1));

		yield return new WaitForSeconds(5f);

		// Rereads the world id rather than using provinceId, so the labels follow the server's
		// current world.
		this.currentProvinceId = WorldMapService.GetOurWorldId();
		this.RefreshUIImpl();


		yield return new WaitForSeconds(3f);

        QuitScene();
        ClientSingleton.ShowMapPoint(WorldMapService.GetOurKingdomLocation());
	}

	//Refreshes the UI with the current province and completion progress
	void RefreshUIImpl() {
		List<int[]> provinceDetails;
		try{
			provinceDetails = ServerConfig.StaticModel.Config.MapConfig.WorldBands;
		}catch(Exception e) {
			provinceDetails = new List<int[]>(){new int[2]{0,4},new int[2]{5,9},new int[2]{10,19},new int[2]{20,29},new int[2]{30,45}};
		}
        
		for (int i = 0; i < provinceDetails.Count; ++i) {
            int[] range = provinceDetails[i];

            ProvinceLabel pl = null;
			// Reuse the cached label for this band, or spawn one under labelHolder tied to that
			// band's world position and the scene camera.
			if (this.provinceDetails.Count > i) {
				pl = this.provinceDetails[i];
			} else {
				pl = Utilities.InstantiatePrefab("ProvinceLabel", this.labelHolder).GetComponent<ProvinceLabel>();
				pl.WorldTransform = this.provinceLabelWorldPositions[i];
                pl.SceneCamera = this.sceneCamera;
				this.provinceDetails.Add(pl);
			}

			// Header colour is reset on every pass because the locked branch below greys it.
			this.provinceDetails[i].HeaderLabel.color = Color.white;
			this.provinceDetails[i].HeaderLabel.text = L10NUtils.Localize("province_name_PROV_" + (i+1));

            // First band reads 1-{1}, the last {0}+, the others {0}-{1}; with the default bands
            // that gives 1-4, 10-19 and 30+.
            string range_template = "{0}-{1}";
            if (i == 0) {
                range_template = "1-{1}";
            } else if (i == provinceDetails.Count - 1) {
                range_template = "{0}+";
            } 

			this.provinceDetails[i].SubtitleLabel.effectColor = new Color32(0, 0, 0, 128);
            if (i == this.currentProvinceId) {
                // The localized text is formatted with the range template first, then the result
                // with the band's bounds.
                this.provinceDetails[i].SubtitleLabel.text = string.Format(string.Format(L10NUtils.Localize("level_difficulty_qty"), range_template), range[0], range[1]);
                this.provinceDetails[i].SubtitleLabel.effectColor = new Color32(72, 17, 9, 128);
            } else if (i <= this.currentProvinceId) {
                this.provinceDetails[i].SubtitleLabel.text = Utilities.COLOR_CompleteGreen + L10NUtils.Localize("obj_completed_label");
            } else {
				this.provinceDetails[i].HeaderLabel.color = Utilities.KOTR_Grey_Color;
                this.provinceDetails[i].SubtitleLabel.text = Utilities.COLOR_KOTR_Grey + string.Format(string.Format(L10NUtils.Localize("level_difficulty_qty"), range_template), range[0], range[1]);
				this.provinceDetails[i].SubtitleLabel.effectColor = new Color32(45, 45, 45, 128);
            }
			this.provinceDetails[i].HeaderLabel.effectColor = this.provinceDetails[i].SubtitleLabel.effectColor;
		}
	}
    /// <summary>
    /// Poses the scene: above 0 it unlocks and lights provinces up to provinceId and idles the
    /// marker there; -1 sets the tutorial pre-intro poses; otherwise the camera plays its entrance
    /// or waits in the pre-entrance pose.
    /// </summary>
    private void SetStartState(int provinceId, bool playCameraAnimation) {
        this.progressLine.SetProvince(provinceId);


        if (provinceId > 0) {
            //Hides the locks of all provinces up to the current one
            for (int i = 0; i < lockList.Count; ++i) {
                // Locks 0 through provinceId inclusive are hidden; later ones keep their authored
                // state.
                if (i <= provinceId) {
                    lockList[i].SetActive(false);
                }
            }


            //Turns on all priovinces welcome text
            for (int i = 0; i < this.bgList.Count; ++i) {
                if (i <= provinceId) {
                    this.bgList[i].Play("Province_Light");
                }
            }
            _provinceId = provinceId;
            // Animation names are 1-based: province 2 plays Player_Marker_Idle_03.
            playerScript.animator.Play("Player_Marker_Idle_0" + (_provinceId + 1));
        }

        if (provinceId == (-1)) {
            lockList[0].SetActive(true);

            //Starting animation for no world intro
            cameraScript.animator.Play("Camera_01_Intro_Idle_00");
            playerScript.animator.Play("Player_Marker_Intro_Pre-Fall_00");

            //Hides province Welcome text since the panning has not happened yet to BandOfRuffians
            for (int i = 0; i < this.bgList.Count; ++i) {
		        this.bgList[i].Play("Province_Dark");
	        }
        } else if (playCameraAnimation) {
            PlayCameraAnimation();
        } else {
            // The pre-entrance pose holds until ShowUIAnchorsVisible plays the entrance once the
            // level-up is accepted.
            cameraScript.animator.Play ("Camera_01_Pre-Entrance_0" + (_provinceId + 1));
        }
    }
    /// <summary>
    /// Handler for the accepted province level-up: reveals the anchors Start may have hidden and
    /// plays the entrance for _provinceId.
    /// </summary>
    public void ShowUIAnchorsVisible() {
        this.ShowUIAnchors();
        this.PlayCameraAnimation();
    }
    public void ShowUIAnchors(bool visible = true) {
        foreach (GameObject go in this._uiAnchors) {
            go.SetActive (visible);
        }
    }
    private void PlayCameraAnimation() {
        cameraScript.animator.Play("Camera_01_Entrance_0" + (_provinceId + 1));
    }
    /// <summary>
    /// Intro timeline: sets Intro on every background and the camera, shows only BottomLeftAnchor,
    /// sends five funnel steps 2.05 s apart, triggers Intro_exit at 8.2 s, fades at 9.7 s and quits
    /// at 10.7 s.
    /// </summary>
    private IEnumerator TutorialAnimation() { 
        //Hides province Welcome text since the panning has not happened yet to BandOfRuffians
        for (int i = 0; i < this.bgList.Count; ++i) {
            this.bgList[i].SetBool("Intro", true);
        }
        
        this.cameraScript.animator.SetBool("Intro", true);
		foreach (GameObject go in this._uiAnchors) {
			if(go.name == "BottomLeftAnchor"){
				go.gameObject.SetActive(true);
			}
		}

        ClientSingleton.Instance.MetricsManager.SendFunnelEvent("fte", "province_intro_anim_01");
        yield return new WaitForSeconds(2.05f);
        ClientSingleton.Instance.MetricsManager.SendFunnelEvent("fte", "province_intro_anim_02");

        yield return new WaitForSeconds(2.05f);
        ClientSingleton.Instance.MetricsManager.SendFunnelEvent("fte", "province_intro_anim_03");

        yield return new WaitForSeconds(2.05f);
        ClientSingleton.Instance.MetricsManager.SendFunnelEvent("fte", "province_intro_anim_04");
        yield return new WaitForSeconds(2.05f);
        ClientSingleton.Instance.MetricsManager.SendFunnelEvent("fte", "province_intro_anim_05");

        cameraScript.animator.SetTrigger("Intro_exit");

		yield return new WaitForSeconds(1.5f);
		cameraScript._fader.animator.SetBool("Fade_To", true);

        yield return new WaitForSeconds(1.0f);
        ClientSingleton.Instance.MetricsManager.SendFunnelEvent("fte", "province_intro_done");
        QuitScene();
    }

    private void TutorialHandled() {
        ClientSingleton.Instance.MetricsManager.SendFunnelEvent("fte", "province_welcome_dismissed");
        this.StartCoroutine(this.TutorialAnimation());
    }

	/// <summary>
	/// Detaches what Start attached and unloads both dialogs from the UI cache; the back button is
	/// re-enabled only when the tutorial is complete. Exceptions are ignored.
	/// </summary>
	void OnDisable() {
        try { 
            LevelProgression.OnProvinceLevelupAccepted -= this.ShowUIAnchorsVisible;
            LevelProgression.OnTutorialIntroDismissed -= this.TutorialHandled;

            //Remove event handler
            Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= OnScreenSizeChange;
            Belvevik.Kotr.Events.Server.MapEvents.OnMovedUpProvince -= this.OnMovedUpProvince;

            ClientSingleton.Instance.UIStateManager.UICacheManager.Unload("TutorialIntro");
            ClientSingleton.Instance.UIStateManager.UICacheManager.Unload("LevelupToProvince");

            if (ClientSingleton.Instance.TutorialManager.TutorialComplete) {
                ClientSingleton.Instance.UIStateManager.BackButtonEnabled = true;
            }
        } catch (Exception ex) {

        }
	}
}
