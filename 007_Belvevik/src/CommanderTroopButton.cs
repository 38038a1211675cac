/*
 * Draws one troop thumbnail on a StatusButton and forwards progress, overlay and label calls to
 * that button. Thumbnails come from a troop atlas: the UITexture takes the atlas texture and the
 * named sprite's outer UV rect, with a greyscale shader when the troop is unavailable. TroopAtlas
 * must be set before any thumbnail is drawn. Setting TroopState to REMOVE_ALL_BUTTON turns the
 * button into a remove-all control with no unit.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

///<summary>
/// Updates a CommanderTroopButton object
/// </summary>
[RequireComponent(typeof(StatusButton))]
public class CommanderTroopButton : MonoBehaviour
{
    private StatusButton _button;
    [SerializeField]
    private Shader _normal;
    [SerializeField]
    private Shader _greyscale;
    [SerializeField]
    private UITexture _imageTexture;
    [SerializeField]
    private UILabel _topText;
    [SerializeField]
    private UILabel _bottomText;

    private UIAtlas _troopsAtlas;
    private State _buttonState;
    private StatusButton _cachedButton;
    public int UnitId { get; protected set; }
    public bool AvailableMode { get; protected set; }

    public UIAtlas TroopAtlas {
        get { return _troopsAtlas; }
        // A null atlas blanks the image by dropping both textures and zeroing the UV rect.
        set {
            _troopsAtlas = value;

            if (value == null)
            {
                _imageTexture.mainTexture = null;
                _imageTexture.alphaTexture = null;
                _imageTexture.uvRect = new Rect(0, 0, 0, 0);
            }
        }
    }

    public State TroopState
    {
        get
        {
            return _buttonState;
        }
        set
        {
            _buttonState = value;
            // The remove-all look always draws as available, with unit id 0, zero progress and no
            // overlays.
            if (_buttonState == State.REMOVE_ALL_BUTTON)
            {
                SetImageTexture("troop_thumb_65px_remove", true);
                CachedButton.SetImageSprite(string.Empty);
                CachedButton.EnableOverlaySprite(false);
                CachedButton.EnableOutOfActionSprite(false);
                SetProgress(0);
                UnitId = 0;
            }
            // Every assignment clears the bottom text, including setting TROOP_BUTTON.
            CachedButton.SetBottomText(string.Empty);
        }
    }
    public void SetText(string topText, string bottomText)
    {
        // Both labels must be assigned, or neither text is written.
        if (_topText != null && _bottomText != null)
        {
            _topText.text = topText;
            _bottomText.text = bottomText;
        }
    }
    private StatusButton CachedButton
    {
        get
        {
            // The StatusButton is fetched on first use and reused; RequireComponent guarantees it
            // exists on this object.
            if (_cachedButton == null)
            {
                _cachedButton = gameObject.GetComponent<StatusButton>();
            }
            return _cachedButton;
        }
    }
    public void SetProgress(float newProgress)
    {
        CachedButton.Progress = newProgress;
    }

    public enum State
    {
        TROOP_BUTTON,
        REMOVE_ALL_BUTTON
    }

    public void SetOrcTroopSprite(int unitId, string unitType, bool available)
    {
        UnitId = unitId;
        CachedButton.SetImageSprite(string.Empty);
        // Only "range" and "cavalry" have their own thumbnails; any other type, including null,
        // gets the infantry thumbnail.
        switch (unitType)
        {
            case "range":
                SetImageTexture("troop_thumb_65px_orc_ranged", available);
                break;
            case "cavalry":
                SetImageTexture("troop_thumb_65px_orc_mounted", available);
                break;
            default:
                SetImageTexture("troop_thumb_65px_orc_infantry", available);
                break;
        }
    }

    public void SetTroopSprite(int unitId, bool available)
    {
        UnitId = unitId;
        CachedButton.SetImageSprite(string.Empty);
        // The sprite name comes from the numeric id, so unit 12 looks up "troop_thumb_65px_12".
        SetImageTexture("troop_thumb_65px_" + unitId, available);
    }

    public void EnableOverlaySprite(bool enable)
    {
        CachedButton.EnableOverlaySprite(enable);
    }

    public void EnableOutOfActionSprite(bool enable)
    {
        CachedButton.EnableOutOfActionSprite(enable);
    }

    public void EnableTroopLabel(bool enable)
    {
        CachedButton.EnableTroopLabel(enable);
    }

    private void SetImageTexture(string spriteName, bool available)
    {
        // AvailableMode records the availability of the thumbnail drawn last.
        AvailableMode = available;
        _imageTexture.shader = available ? _normal : _greyscale;
        _imageTexture.mainTexture = _troopsAtlas.spriteMaterial.mainTexture;
        // Only the UV rect changes per sprite; the whole atlas texture stays bound.
        _imageTexture.uvRect = _troopsAtlas.GetSprite(spriteName).outer;
        // Position and the 63 by 63 size are fixed for every thumbnail, whatever size the atlas
        // sprite has.
        _imageTexture.transform.localPosition = new Vector3(32.5f, -32.5f, -1);
        _imageTexture.width = 63;
        _imageTexture.height = 63;
    }


    public void SetTroopCount(int count)
    {
        CachedButton.SetBottomText (L10NUtils.LocalizeNumber (count));
    }
}
