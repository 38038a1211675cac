/*
 * Shows smoke, fire and a repair button over a damaged building or wall, and fades them out once a
 * repair is accepted. SetData stores the costs and picks the cost icon and texts, while UpdateCost
 * greys the button out when resources fall short. Every frame, Update shows the button only when
 * zoomed in far enough, sets the fire volume from zoom and fade, and moves the UI holder over the
 * object's screen position in the settlement scene. A repair click that the callback accepts, or
 * HideNow, starts the FadeOut coroutine, guarded by _fading so it runs once.
 */
using System;
using System.Collections;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

[RequireComponent(typeof(AudioSource))]
public class Smoke : MonoBehaviour
{
    /// <summary>
    /// Returns true when the repair went ahead; only then does the smoke start fading.
    /// </summary>
    public delegate bool OnRepair(string districtID, string buildingID);
    public Camera cam;
    public Camera uicam;

    public GameObject _holder;
    public GameObject SmokeMesh;
    public GameObject SmokeFire;
    public UINetworkImageButton _repairButton;
    public UILabel _costLabel;
    public UILabel _infoLabel;
    public UILabel _repairLabel;
    public UILabel _feedbackLabel;
    public UISprite _silverIcon;
    public UISprite _timberIcon;
    public UISprite _stoneIcon;
    public UISprite _blackBG;
    public UILabel _resourceLabel;
    public TweenGroup _tweenGroup;
    public OnRepair RepairButtonClicked;
    private AudioSource _audio;
    public int SilverCost;
    public int StoneCost;
    public int TimberCost;
    public UIPanel _panel;

    public string DistrictID { get; set; }

    public string UpgradeID { get; set; }

    private bool _fading = false;
    /// <summary>
    /// Current fade level from 1 down to 0; it scales the smoke, fire and UI alpha and the sound
    /// volume.
    /// </summary>
    private float _alpha = 1;

    public void SetData(Belvevik.Kotr.Model.Resources currentResources, int silverCost, int timberCost, int stoneCost, bool walls, bool disableSound = true)
    {
        SilverCost = silverCost;
        StoneCost = stoneCost;
        TimberCost = timberCost;

        UpdateCost(currentResources);

        // Walls show only the larger of the stone and timber costs; on a tie, e.g. 50 and 50, the
        // timber cost is shown.
        if (walls)
        {
            if (stoneCost > timberCost)
            {
                _stoneIcon.gameObject.SetActive(true);
                _costLabel.text = stoneCost.ToString();
                _feedbackLabel.text = string.Format("repair_cost_stone".Localize(), stoneCost);
            }
            else
            {
                _timberIcon.gameObject.SetActive(true);
                _costLabel.text = timberCost.ToString();
                _feedbackLabel.text = string.Format("repair_cost_timber".Localize(), timberCost);
            }
            _infoLabel.text = "repair_walls".Localize();
        }
        else
        {
            _silverIcon.gameObject.SetActive(true);
            _costLabel.text = silverCost.ToString();
            _infoLabel.text = "repair_building".Localize();
            _feedbackLabel.text = string.Format("repair_cost_silver".Localize(), silverCost);
        }

        // Sound is off unless the caller passes false; EnableFireSound can switch it on later.
        if (disableSound == true)
        {
            GetComponent<AudioSource>().enabled = false;
        }
    }

    public void UpdateCost(Belvevik.Kotr.Model.Resources currentResources)
    {
        var rQuery = new ResourceQuery(currentResources, SilverCost, 0, 0, StoneCost, TimberCost, 0);
        // If the current resources don't cover the costs, the button is disabled and the cost
        // label turns red.
        _repairButton.SetState(rQuery.RequirementsMet ? UINetworkImageButton.State.kNormal : UINetworkImageButton.State.kDisabled);
        _costLabel.color = rQuery.RequirementsMet ? Color.white : Color.red;
    }

    private IEnumerator FadeOut()
    {
        // Alpha drops by 0.07 every 0.05 s; starting from 1, that is 15 steps, about 0.75 s,
        // before alpha is forced to 0 and the button group is hidden.
        while (_alpha >= 0)
        {
            SetAlpha(_alpha);
            _alpha -= 0.07f;
            yield return new WaitForSeconds(0.05f);
        }
        SetAlpha(0);
        _repairButton.transform.parent.gameObject.SetActive(false);
        _tweenGroup.Play(true);
    }

    /// <summary>
    /// Maps inVal linearly from one range to another and clamps the result to the output range in
    /// either direction. If inFrom equals inTo, it returns outFrom. Update maps a zoom of 0.5 from
    /// 0..1 onto 0.15..0.75, giving 0.45.
    /// </summary>
    private float LinearMap(float inVal, float inFrom, float inTo, float outFrom, float outTo)
    {
        float slope = (inFrom == inTo) ? 0 : (inVal - inFrom) / (inTo - inFrom);
        float outVal = outFrom + slope * (outTo - outFrom);

        if (outFrom < outTo)
            outVal = Mathf.Clamp(outVal, outFrom, outTo);
        else
            outVal = Mathf.Clamp(outVal, outTo, outFrom);

        return outVal;
    }

    private void SetAlpha(float alpha)
    {
        SmokeMesh.renderer.material.SetFloat("_Alpha", alpha);
        Color col = SmokeFire.renderer.material.GetColor("_TintColor");
        col.a = alpha;
        SmokeFire.renderer.material.SetColor("_TintColor", col);

        // UI alpha is only updated while the button is active, and Update shows or hides it by
        // zoom.
        if (_repairButton.gameObject.activeSelf == true)
        {
            _repairButton.GetComponentInChildren<UISprite>().alpha = alpha;
            _infoLabel.alpha = alpha;
            _costLabel.alpha = alpha;
            _repairLabel.alpha = alpha;
            _silverIcon.alpha = alpha;
            _timberIcon.alpha = alpha;
            _stoneIcon.alpha = alpha;
            _blackBG.alpha = alpha;
        }
    }

    void Update()
    {
        // Gives 0 at the maximum zoom size and 1 at an orthographic size of 1, so higher values
        // mean closer in; the button appears above 0.45.
        var percentZoomed = Mathf.InverseLerp(PanZoom.MaxZoom, 1.0f, PanZoom.SceneCamera.orthographicSize);
        _repairButton.gameObject.SetActive(percentZoomed > 0.45f);
        if (_audio != null)
        {
            // The volume follows the fade alpha, the sound effects volume and the zoom, which maps
            // to between 0.15 and 0.75.
            _audio.volume = this._alpha * ClientSingleton.Instance.AudioManager.SoundEffectsSourceManager.Volume * LinearMap(percentZoomed, 0.0f, 1.0f, 0.15f, 0.75f);
        }
        bool enabled = _panel.enabled;
        // The UI panel is only enabled in the settlement scene, and it is set only when the value
        // differs.
        bool enabled2 = ClientSingleton.Instance.TransitionManager.GetCurrentSceneName() == "settlement";
        if (enabled != enabled2)
        {
            _panel.enabled = enabled2;
        }
        if (_panel.enabled && this.cam != null)
        {
            // Projects the world position through the scene camera's viewport into the UI camera,
            // keeping the object's own z.
            Vector3 v = this.cam.WorldToViewportPoint(base.transform.position);
            Vector3 v2 = this.uicam.ViewportToWorldPoint(v);
            this._holder.transform.position = new Vector3(v2.x, v2.y, base.transform.position.z);
        }
    }

    private void OnRepairClick(GameObject obj)
    {
        // Once fading has begun, further clicks are ignored. Without a callback, pressed stays
        // false and nothing happens.
        if (_fading == false)
        {
            var pressed = false;
            if (RepairButtonClicked != null)
                pressed = RepairButtonClicked(DistrictID, UpgradeID);

            if (pressed == true)
            {
                _fading = true;
                Disable();
            }
        }
    }

    public void HideNow()
    {
        if (_fading == false)
        {
            _fading = true;
            Disable();
        }
    }

    public void EnableFireSound(bool enabled)
    {
        GetComponent<AudioSource>().enabled = enabled;
    }

    private void Disable()
    {
        StartCoroutine(FadeOut());
    }

    private IEnumerator StartFire()
    {
        // A random 0.4 to 0.7 s delay before the fire emits, after Awake cleared and stopped the
        // particles.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.4f, 0.7f));
        SmokeFire.GetComponent<ParticleSystem>().enableEmission = true;
    }

    void Awake()
    {
        SmokeFire.GetComponent<ParticleSystem>().Clear();
        SmokeFire.GetComponent<ParticleSystem>().enableEmission = false;
    }

    void Start()
    {
        StartCoroutine(StartFire());
        _audio = GetComponent<AudioSource>();
        audio.clip = ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/fire_loop_01", typeof(AudioClip)) as AudioClip;
        UIEventListener.Get(_repairButton.gameObject).onClick += OnRepairClick;
        // Starts playback at a random point in the first 85% of the clip, so instances are not all
        // at the same point in the loop.
        _audio.time = UnityEngine.Random.value * audio.clip.length * 0.85f;
        // Replaces any panel set in the inspector with the panel on the repair button's parent,
        // which Update toggles.
        _panel = _repairButton.transform.parent.GetComponent<UIPanel>();
    }
}
