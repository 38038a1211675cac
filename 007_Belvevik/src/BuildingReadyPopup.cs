/*
 * Fills the popup shown for a finished building upgrade. SetData asks BuildingScreenMediator for
 * the upgrade's mods and unit abilities and builds a multi-line effects text from them, then sets
 * the localized district and building names. A watchtower district only raises a flag so the popup
 * shows a fixed texture. Any other district gets the upgrade's 3D assets placed into _imageHolder,
 * then centred, given stepped depths and scaled down to a maximum width. Update then makes those
 * models fade with the district label's alpha. The IPopupWidget methods tell the popup host which
 * backdrop, glow and close button to use.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

using System.Collections.Generic;

public class BuildingReadyPopup : MediatedUi, IPopupWidget {
    [SerializeField]
    private UILabel _districtName;

    [SerializeField]
    private UILabel _buildingName;

    [SerializeField]
    private UILabel _modifiers;

    [SerializeField]
    private GameObject _imageHolder;

    /// <summary>
    /// Returned unchanged by GetBgHeight for the popup host.
    /// </summary>
    [SerializeField]
    private float _bgHeight;

    /// <summary>
    /// Widest horizontal span, in holder-local units, the asset group may have before it is scaled
    /// down.
    /// </summary>
    private float _imageMaxWidth = 450;

    /// <summary>
    /// Set only for watchtower districts; it drives ShowImage and GetTexturePath.
    /// </summary>
    private bool _showWatchTower = false;

    private List<Transform> _buildingAssets;

    /// <summary>
    /// The key order is race, district, upgrade, which differs from the parameter order. For
    /// example, race "r", upgrade "u" and district "d" give the key "r_d_u".
    /// </summary>
    private string CreateLocalisableBuilding(string raceId, string upgradeID, string districtId) {
        return L10NUtils.Localize(string.Format("{0}_{1}_{2}", raceId, districtId, upgradeID));
    }

    /// <summary>
    /// SetData casts _mediator to this type, so Awoken has to run before it.
    /// </summary>
    protected override void Awoken() {
        _mediator = new BuildingScreenMediator();
    }

    /// <summary>
    /// Reads args[1] as the upgrade id and args[2] as the district id; args[0] is not used here.
    /// </summary>
    public void SetData(params object[] args) {
        BuildingScreenMediator mediator = (BuildingScreenMediator) _mediator;

        string upgradeID = (string) args[1];
        string districtId = (string) args[2];
        string modifiersText = string.Empty;

        // Walls list the change in stats against the previous wall level instead of the raw mod
        // values.
        bool isWall = mediator.IsWall(upgradeID);
        int mod_count = 0;
        // tcVal lives across loop iterations. The HP difference uses the troop count from a
        // troop-count mod met earlier in the dictionary's enumeration, or 0 if none has been met
        // yet.
        int tcVal = 0;

        Dictionary<string, float> localMods = mediator.GetUpgradeMods(districtId, upgradeID);
        foreach(KeyValuePair<string, float> mod in localMods) {
            // Mods with a value of zero or below are skipped and add nothing to mod_count.
            if(mod.Value > 0) {
                int modValue = 0;
                if(isWall) {
                    var previousWall = mediator.GetPreviousWallStats(districtId, upgradeID);
                    if(mediator.IsTroopCountMod(mod.Key)) {
                        tcVal = (int) mod.Value;
                        // For example, attack 40 at the new troop count minus attack 30 at the
                        // previous level gives 10.
                        modValue = mediator.GetWallsAttack(tcVal) - previousWall.AttackVal;
					} else {
						modValue = mediator.GetWallsHP(tcVal) - previousWall.HPVal;
					}

				}

                // Every included mod is counted, including the wall troop-count mod, which writes
                // no line. The newline before each entry depends on this count, not on whether any
                // text has been written yet.
                mod_count++;
                
                if(!isWall) {
                    string modKey = mod.Key.ToLower();
                    // Worker mods show the district's hourly item rate instead of the mod value.
                    if(mediator.IsWorkerMod(modKey)) {
                        modifiersText += (mod_count == 1 ? string.Empty : "\n");
                        modifiersText += MyExtensions.ToUpperDigit(string.Format(L10NUtils.Localize(string.Format("{0}_effect_label", mod.Key)), mediator.GetItemsPerHour()));
                    } else {
                        modifiersText += (mod_count == 1 ? string.Empty : "\n");
                        // Values up to 1 are read as fractions and shown as percentages, so 0.25
                        // becomes 25, while 3 stays 3.
                        modifiersText += MyExtensions.ToUpperDigit(string.Format(L10NUtils.Localize(string.Format("{0}_effect_label", mod.Key)), (mod.Value <= 1f) ? mod.Value * 100 : mod.Value));
                    }
                } else if(!mediator.IsTroopCountMod(mod.Key)) {
                    modifiersText += (mod_count == 1 ? string.Empty : "\n");
                    // modValue is an integer difference, so the times-100 branch applies only to
                    // values of 0 or below; 12 is shown as 12.
                    modifiersText += MyExtensions.ToUpperDigit(string.Format(L10NUtils.Localize(string.Format("{0}_effect_label", mod.Key)), (modValue < 1) ? modValue * 100 : modValue));
                }
            }
        }

        List<string> localAbilities = mediator.GetUpgradeAbilities(districtId, upgradeID);
        foreach(string unit in localAbilities) {
            // An ability line gets a leading newline only when more than one mod was counted. Each
            // line also ends with the newline passed in as a format argument.
            if(mod_count > 1) {
                modifiersText += "\n";
            }
            modifiersText += MyExtensions.ToUpperDigit(string.Format(L10NUtils.Localize("building_panel_recruitment_unit"),
                L10NUtils.Localize("unit_TRINITY_" + unit) + "\n"));
        }

        _modifiers.text = modifiersText;

        _districtName.text = L10NUtils.Localize("settlement_district_" + districtId);

        _buildingName.text = CreateLocalisableBuilding(mediator.GetRaceId(), upgradeID, districtId);

        // Watchtowers use the static popup texture instead of 3D models.
        if(mediator.IsWatchtower(districtId)) {
            _showWatchTower = true;
        } else {
            //Load and display image
            upgradeID = mediator.GetRootLevelId(upgradeID);
            
            var assets = new List<Transform>();

            ClientConfig cfg = ClientSingleton.Instance.UiModel.ClientConfig;
            // Upgrade config is keyed by the root level id, which is why upgradeID was remapped
            // just above.
            foreach(var asset in cfg.Upgrades[upgradeID].AssetsToShow) {
                if(asset.ShowInPopup) {
                    ClientSingleton.Instance.SettlementBuildingsManager.AddAssetToHolder(asset, _imageHolder, true, false, false);
                }
            }

            // Every child of the holder is collected. Setting layer 0 and render queue 3001 puts
            // the models after Unity's default transparent queue of 3000, and animated sprites go
            // to 3002 so they draw over static meshes.
            foreach (var child in _imageHolder.transform) {
                Transform modelTransform = (Transform)child;
                modelTransform.gameObject.layer = 0;
                modelTransform.renderer.material.renderQueue = 3001;
                if(modelTransform.GetComponent<Belvevik.Shared.Animations.SpriteAnimPlayer>() != null)
                    modelTransform.renderer.material.renderQueue = 3002;
               
                assets.Add(modelTransform);
            }

            Vector3 totalPosition = Vector3.zero;
            float minX = float.MaxValue;
            float maxX = float.MinValue;

            foreach(Transform asset in assets) {
                totalPosition += asset.localPosition;
                // Each asset adds its local position plus its mesh's bounds centre, so every child
                // needs a MeshFilter.
                totalPosition += asset.GetComponent<MeshFilter>().sharedMesh.bounds.center;

                float assetTransX = asset.localPosition.x;
                float assetWidth = asset.GetComponent<MeshFilter>().sharedMesh.bounds.extents.x;

                // extents.x is half the mesh width; for example, x = 100 with extent 50 covers 50
                // to 150.
                if(assetTransX + assetWidth > maxX) {
                    maxX = assetTransX + assetWidth;
                }
                if(assetTransX - assetWidth < minX) {
                    minX = assetTransX - assetWidth;
                }
            }

            totalPosition /= (float)assets.Count;

            // Shifts the group so its averaged centre sits at the holder's origin. The span from
            // minX to maxX is unaffected by the shift.
            foreach(Transform asset in assets) {
                asset.localPosition -= totalPosition;
            }

            // Sorts by descending z, then replaces the depths with 0, -0.1, -0.2 and so on. This
            // keeps the order but gives an even depth gap between assets.
            assets.Sort((Transform a, Transform b) => { return -a.localPosition.z.CompareTo(b.localPosition.z); });
            for(int i = 0; i < assets.Count; i++) {
                assets[i].localPosition = new Vector3(assets[i].localPosition.x, assets[i].localPosition.y, i * -0.1f);
            }

            _buildingAssets = assets;

            float scale = 1f;
            // For example, a span of 900 gives a scale of 450 / 900 = 0.5, while spans up to 450
            // keep a scale of 1.
            if(maxX - minX > _imageMaxWidth) {
                scale = _imageMaxWidth / (maxX - minX);
            }
            _imageHolder.transform.localScale = Vector3.one * scale;
        }
    }

    /// <summary>
    /// Each frame this copies the district label's final alpha into every asset's _ColorMulty
    /// colour, so the models fade with the popup's UI. Each asset needs a MeshRenderer.
    /// </summary>
    void Update() {
        if(_buildingAssets != null) {
            foreach(Transform asset in _buildingAssets) {
                MeshRenderer renderer = asset.GetComponent<MeshRenderer>();
                renderer.material.SetColor("_ColorMulty", new Color(1f, 1f, 1f, _districtName.finalAlpha));
            }
        }
    }

    public bool IsImageGrayScale() {
        return false;
    }

    public bool ShowCloseButton() {
        return true;
    }

    /// <summary>
    /// True only for watchtowers, whose static texture is the popup image.
    /// </summary>
    public bool ShowImage() {
        return _showWatchTower;
    }

    public bool ShowGlow() {
        return true;
    }

    /// <summary>
    /// Watchtowers get their own atlas; every other building uses the generic backdrop behind its
    /// 3D models.
    /// </summary>
    public string GetTexturePath() {
        return _showWatchTower ? "atlases/watchtower_popup" : "backdrop";
    }

    public float GetBgHeight() {
        return _bgHeight;
    }
}
