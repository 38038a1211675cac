/*
 * Places a tappable label over a building plot and drives its plot-overlay tint. SetContents fills
 * the labels from the district and settlement services, registers the plot with the tutorial
 * handler and derives a blink phase from the plot's position. Start finds the settlement and UI
 * cameras. Each Update then keeps the button over the plot on screen, fades the labels with zoom,
 * and writes a pulsing color into the vertices of the overlay meshes. Hide moves Update onto its
 * hiding branch, and the resulting OnDisable also deactivates _touchObject.
 */
using UnityEngine;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Kotr.Service;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Services;

public class BuildingOverlayButton : MonoBehaviour {

    /// <summary>
    /// The labels fade in only while the scene camera's orthographic size is below this value, that
    /// is when the view is zoomed in closer than 1.7.
    /// </summary>
    protected const float SHOWING_ZOOM_LEVEL = 1.7f;

    public UILabel _label;
    public UIImageButton _button;
    public UILabel _buildingType;
    public UISprite _sprite;
    public DistrictMediator.BuildingStatus _status;
    public GameObject _plotOverlay;
    public GameObject _touchObject;
    /// <summary>
    /// Phase offset in seconds added to the blink timer. SetContents derives it from the local
    /// position, so plots at different places pulse at different moments.
    /// </summary>
    public float _timeVariance;
    public Color _blinkColor;
    public Color _currentColor;
    /// <summary>
    /// Names of child GameObjects under _plotOverlay to tint. When the list is empty, every child
    /// mesh is tinted, the alpha is 0.32 instead of 0.16, and the blink phase is shifted by 2.5 s.
    /// </summary>
    public System.Collections.Generic.List<string> _meshFilter = new System.Collections.Generic.List<string>();

    [SerializeField]
	private BaseTutorialStateHandler _tutorialHandler;

    /// <summary>
    /// Holds one reusable color array per mesh, refilled each frame. The per-frame tint therefore
    /// assigns a cached array instead of allocating a new one.
    /// </summary>
    private System.Collections.Generic.Dictionary<Mesh, Color[]> _vertexColorCache = new System.Collections.Generic.Dictionary<Mesh, Color[]>();
    private bool _isHiding;
    private bool _isVisible;
    private float _timer;
    private Camera _cam;
    private Camera _uicam;

    /// <summary>
    /// Builds the key as race, district and upgrade joined by underscores before localizing it. For
    /// example, race R, district D and upgrade U give the key "R_D_U".
    /// </summary>
    private string CreateLocalisableBuilding(Belvevik.Kotr.Service.SettlementService service, string upgradeID, string districtId) {
        return L10NUtils.Localize(string.Format("{0}_{1}_{2}", service.GetRaceId(), districtId, upgradeID));
    }

    public void SetContents(DistrictMediator.BuildingStatus status, bool forceUpgradeIcon, DistrictService districtService, Belvevik.Kotr.Service.SettlementService settlementService) {
        this._status = status;
		
		string buildingType = string.Empty;
		
		string id = status.ID;
		string districtId = status.districtID;
		
		_tutorialHandler.FieldName = "tut_building_plot";
		_tutorialHandler.AdditionalInfo = id;
		_tutorialHandler.Value = null;
		_tutorialHandler.ReadyToRegister = true; // Must be last line
		
		System.Collections.Generic.Dictionary<string, float> buildingModifiers = districtService.GetUpgradeMods(districtId, id);
		int modifierCounter = 0;
		bool isWall = id.ToLower().Contains("wall");
		// Only the first modifier with a positive value produces text, because modifierCounter is
		// 0 just once. Worker cap and slot keys show the district's items per hour. Other keys
		// show their value, with values up to 1 read as fractions, so 0.25 shows 25 and 3 shows 3.
		// Walls ignore the value and use a fixed troop-count title.
		foreach (System.Collections.Generic.KeyValuePair<string, float> keyValuePair in buildingModifiers) {
			if (keyValuePair.Value > 0) {
				if (modifierCounter++ == 0) {
					if (!isWall) {
						string key = keyValuePair.Key.ToLower();
						if (key.Equals("worker_cap") || key.Equals("worker_slot")) {
							buildingType += (modifierCounter == 1 ? string.Empty : "\n") + string.Format(L10NUtils.Localize(keyValuePair.Key + "_effect_label"), districtService.GetItemsPerHour()).ToUpperDigit();
						} else {
							buildingType += (modifierCounter == 1 ? string.Empty : "\n") + string.Format(L10NUtils.Localize(keyValuePair.Key + "_effect_label"), keyValuePair.Value <= 1 ? keyValuePair.Value * 100 : keyValuePair.Value).ToUpperDigit();
						}
					} else {
						buildingType = L10NUtils.Localize("wall_troop_count_title").ToUpperDigit();
					}
				}
			}
		}

		// Abilities share modifierCounter with the loop above, so an ability's name is used only
		// when no positive modifier was found.
		System.Collections.Generic.List<string> abilities = districtService.GetUpgradeAbilities(districtId, id);
		foreach (string abilityID in abilities) {
			if (modifierCounter++ == 0) {
				buildingType = L10NUtils.Localize("unit_TRINITY_" + abilityID).ToUpperDigit();
			}
		}
			
		this._buildingType.text = buildingType;
		
		string buildingString = CreateLocalisableBuilding(settlementService, id, districtId).ToUpperDigit();
		if (isWall) {
			buildingString = L10NUtils.Localize("upgrades_upgrade_button").ToUpperDigit() + " " + buildingString;
		}
		this._label.text = buildingString;
		
		bool shouldForceUpgradeIcon = status.isUpgrade || forceUpgradeIcon;
		this._sprite.spriteName = shouldForceUpgradeIcon ? "building_branch_icon_research" : "building_branch_icon_build";
		this._sprite.enabled = false;	// don't show this for now
		
		// For example, a local position of (800, 400) gives (800 + 400) / 4000 = 0.3 s of blink
		// phase.
		this._timeVariance = (this.transform.localPosition.x + this.transform.localPosition.y) / 4000f;
    }

    /// <summary>
    /// Restarts the blink cycle. Update stops advancing the timer at 8 s, after which the tint no
    /// longer changes until this is called.
    /// </summary>
    public void ResetTimer() {
        this._timer = 0;
    }

    /// <summary>
    /// Update takes its hiding branch on the next frame, and the deactivation that follows lets
    /// OnDisable hide _touchObject too.
    /// </summary>
    public void Hide() {
        this._isHiding = true;
    }

    /// <summary>
    /// Labels start fully transparent so they fade in. The cameras are found by name among
    /// orthographic ones only; if either is missing, Update never repositions the button.
    /// </summary>
    private void Start() {
		this._buildingType.alpha = 0;
		this._label.alpha = 0;
		
		foreach (Camera cam in Camera.allCameras) {
			if (cam.orthographic) {
				if (cam.name == "CameraSettlement") {
					this._cam = cam;
				} else if (cam.name == "CameraUI") {
					this._uicam = cam;
				}
			}
		}
	}
	
	/// <summary>
	/// Maps inVal linearly from [inFrom, inTo] onto [outFrom, outTo] and clamps the result to the
	/// output range, whichever direction that range runs. An empty input range returns outFrom. For
	/// example, (4.3, 4.1, 4.5, 0, 1) gives 0.5.
	/// </summary>
	private float LinearMap(float inVal, float inFrom, float inTo, float outFrom, float outTo) {
        float x = inFrom != inTo? (inVal-inFrom)/(inTo-inFrom) : 0;
        float result = outFrom + x*(outTo-outFrom);
        result = outFrom < outTo? Mathf.Clamp(result, outFrom, outTo) : Mathf.Clamp(result, outTo, outFrom) ;
        return result;
    }
	
	private void Update() {
		if (this._cam != null && this._uicam != null) {
			// Projects the plot's world position into the settlement camera's viewport, then back
			// out through the UI camera. This keeps the button over the building on screen while
			// it keeps its own z.
			Vector3 viewportPos = this._cam.WorldToViewportPoint(this.transform.position);
			Vector3 worldPos = this._uicam.ViewportToWorldPoint(viewportPos);
		
			this._button.transform.position = new Vector3(worldPos.x, worldPos.y, this.transform.position.z);
		}
		
		if (this._isHiding) {
			float dt = Time.deltaTime;
			if (this._plotOverlay != null) {
                foreach (MeshFilter mesh in this._plotOverlay.GetComponentsInChildren<MeshFilter>()) {
                    if (mesh && mesh.renderer) {
                        Material blinkMat = mesh.renderer.material;
                        float alpha = Mathf.Clamp01(blinkMat.color.a - dt*7);
                        blinkMat.color = new Color(blinkMat.color.r, blinkMat.color.g, blinkMat.color.b, alpha);
                        if (alpha <= 0) {
                            this.gameObject.SetActive(false);
                        }
                    }
                }
            }
			
			this._isVisible = PanZoom.SceneCamera.orthographicSize < SHOWING_ZOOM_LEVEL;
			float delta = this._isVisible ? 5 : -5;
			float alphaFadeIn = Mathf.Clamp01(this._buildingType.alpha + (delta * dt));

			this._buildingType.alpha = alphaFadeIn;
			this._label.alpha = alphaFadeIn;
			
			this.gameObject.SetActive(false);
		} else {
			// The labels change at 5 alpha per second, so a full fade in or out takes 0.2 s.
			this._isVisible = PanZoom.SceneCamera.orthographicSize < SHOWING_ZOOM_LEVEL;
			float delta = this._isVisible ? 5 : -5;
			float alphaFadeIn = Mathf.Clamp01(this._buildingType.alpha + (delta * Time.deltaTime));
			
			this._buildingType.alpha = alphaFadeIn;
			this._label.alpha = alphaFadeIn;
			
			float duration = 4.5f;
			float blinkDuration = 0.4f;
			float alpha = 0.32f;

			if (this._plotOverlay == null) {
				return;
			}
			float offset = 0;
            bool isGlowing = this._meshFilter.Count > 0;
			
            if (!isGlowing) {
                offset = 2.5f;
            } else {
                alpha = 0.16f;
            }

			// PingPong swings the phase between 0 and 4.5 s. LinearMap keeps the factor at 0 until
			// 4.1 and ramps it to 1 at 4.5, so each flash lasts 0.8 s around the turn. For
			// example, phase 4.3 gives 0.32 * 0.5 = 0.16 alpha for an unfiltered overlay.
			Color color = new Color(this._blinkColor.r, this._blinkColor.g, this._blinkColor.b,
			                        alpha*this.LinearMap(Mathf.PingPong(this._timer + this._timeVariance + offset, duration), duration-blinkDuration, duration, 0, 1));
			foreach (MeshFilter mesh in this._plotOverlay.GetComponentsInChildren<MeshFilter>()) {
			       if (mesh && mesh.renderer) {
						if (this._meshFilter.Count == 0 || this._meshFilter.Contains(mesh.gameObject.name)) {
						    Color[] vertexColors;
						    if (this._vertexColorCache.ContainsKey(mesh.mesh)) {
						        vertexColors = this._vertexColorCache[mesh.mesh];
						    } else {
						        vertexColors = new Color[mesh.mesh.vertexCount];
						        this._vertexColorCache.Add(mesh.mesh, vertexColors);
						    }
						    for (int i = 0; i < mesh.mesh.vertexCount; i ++) {
						        vertexColors[i] = color;
						    }
						    mesh.mesh.colors = vertexColors;
						}
				   }
			}
			// Publicly exposes the tint applied this frame.
			this._currentColor = color;

			this._timer+=Time.deltaTime;
			// The timer is capped at duration*2-1 = 8 s, so it cannot grow without bound. Once
			// capped, the phase and tint stay fixed until ResetTimer.
			this._timer = Mathf.Min(this._timer, duration*2-1);
		}
	}

    /// <summary>
    /// Only a deactivation that follows Hide takes _touchObject down as well; other disables leave
    /// it active.
    /// </summary>
    private void OnDisable() {
        if (this._touchObject != null && this._isHiding) {
            this._touchObject.SetActive(false);
        }
    }
}
