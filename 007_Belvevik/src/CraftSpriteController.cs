using System.Collections;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using CraftItemManager = Belvevik.Kotr.Services.CraftItemManager;
using SigilManager = Belvevik.Kotr.Events.SigilManager;
using Belvevik.Shared.Utility;
using UnityEngine;

/// <summary>
/// Controls the crest of an item.
/// This is used for the background of the craft cell as well as for the
/// item view
/// </summary>
public class CraftSpriteController : MonoBehaviour
{
    // Sprite holding the crest
    [SerializeField] private UISprite _sprite;
    // If set to true, upon updating the start will not show a background
    [SerializeField] private bool _noBG;
    // If set to true, upon updating the sprite will show the crest as grayscale
    [SerializeField] private bool _grayScale;
    // If set to true, we will use an hi res image if the resolution warrants it
    [SerializeField] private bool _hiRes;
    // When present, sigil will use slightly higher res assets for detailed views like craftpopup or tooltips, 
    // so pips can have a higher res and still look sharp, especially when using a hi dpi screen and zoomed in.
    // Since pip data is just number of pips, we are building those textures in code differently than
    // other crests, which just have a single high - res texture.
    [SerializeField] private bool _hasPip;
    // Sprite height, regardless of resolution, I will set the width to maintain the aspect ratio
    [SerializeField] private float _spriteHeight = 64f;

    // Manages the craft crests and materials
    private CraftItemManager _craftItemManager;
    // flag to ensure that one time configuration occurs
    private bool _setup;
    // Whether or not the coroutine to refresh the sprite (to prevent bad looking sigils) is running
    // Preventing this coroutine from running multiple times per object
    private bool _coroutineRunning;

    /// <summary>
    /// Setter/getter for the no background flag. refreshes the image if the gameobject is active
    /// </summary>
    public bool NoBackground
    {
        get
        {
            return _noBG;
        }
        set
        {
            _noBG = value;

            // Inactive objects rebuild on OnEnable, which calls SetupSprite.
            if (gameObject.activeInHierarchy)
            {
                SetupSprite();
            }
        }
    }

    /// <summary>
    /// Setter/getter for grayscale scale flag. refreshes the image if the gameobject is active
    /// </summary>
    public bool GrayScale
    {
        get
        {
            return _grayScale;
        }
        set
        {
            _grayScale = value;

            if (gameObject.activeInHierarchy)
            {
                SetupSprite();
            }
        }
    }

    /// <summary>
    /// Setter/getter for hi res image flag. refreshes the image if the gameobject is active
    /// </summary>
    public bool HiRes
    {
        get
        {
            return _hiRes;
        }
        set
        {
            _hiRes = value;

            if (gameObject.activeInHierarchy)
            {
                SetupSprite();
            }
        }
    }

    /// <summary>
    /// Setter/getter for the pip flag (if pip data exists on this sigil)
    /// </summary>
    public bool HasPip
    {
        get
        {
            return _hasPip;
        }
        set
        {
            _hasPip = value;

            if (gameObject.activeInHierarchy)
            {
                SetupSprite();
            }
        }
    }

    /// <summary>
    /// Getter for the item info
    /// </summary>
    public ItemInfo Item
    {
        get;
        protected set;
    }

    /// <summary>
    /// Getter for the sprite
    /// </summary>
    public UISprite Sprite
    {
        get
        {
            return _sprite;
        }
    }

    public float Height
    {
        get { return _spriteHeight; }
        set { _spriteHeight = value; }
    }

    /// <summary>
    /// Do the one time setup, if it has not already been done
    /// </summary>
    private void SetupIfRequired()
    {
        if (!_setup)
        {
            _setup = true;
            _craftItemManager = ClientSingleton.Instance.CraftItemManager;
            // Remove before add so repeated setup never leaves a duplicate handler.
            SigilManager.OnRenderTextureRecreateDelegate -= FadeOutSigils;	// Remove previous handlers if any
            SigilManager.OnRenderTextureRecreateDelegate += FadeOutSigils;
            Item = null;

            if (_sprite == null)
            {
                // Without an assigned sprite, this uses the one on this object and starts it fully
                // transparent so it can fade in.
                _sprite = GetComponent<UISprite>();
                _sprite.color = new Color(1, 1, 1, 0);
            }
        }
    }

    /// <summary>
    /// Handler for when the render texture recreates, let's fade it out
    /// </summary>
    private void FadeOutSigils()
    {
        // Going transparent hides the sprite until the next refresh reloads it and fades it back
        // in.
        _sprite.color = new Color(1, 1, 1, 0);
    }

    /// <summary>
    /// Awake function - register for events
    /// </summary>
    protected void Awake()
    {
        SetupIfRequired();
    }

    protected void OnDestroy()
    {
        // Setup here makes the unsubscribe below line up with a subscription, even when Awake
        // never ran.
        SetupIfRequired();
        ReleaseSprite();
        SigilManager.OnRenderTextureRecreateDelegate -= FadeOutSigils;
    }

    /// <summary>
    /// Start function
    /// </summary>    
    private void Start()
    {
        SetupIfRequired();
		
		// Run this coroutine to make sure that sigils look good in certain instances where a sigil may load when a render texture is recreated
        // This may cause a faint, almost white looking sigil to show up. In these cases we will need to reload the sigil if the texture is recreated
        if (!_coroutineRunning)
        {
            StartCoroutine(RefreshSigilLink());
        }
    }

    /// <summary>
    /// Enable function
    /// </summary>
    private void OnEnable()
    {
        SetupIfRequired();
        SetupSprite();
		
		// Run this coroutine to make sure that sigils look good in certain instances where a sigil may load when a render texture is recreated
        // This may cause a faint, almost white looking sigil to show up. In these cases we will need to reload the sigil if the texture is recreated
        if (!_coroutineRunning)
        {
            StartCoroutine(RefreshSigilLink());
        }
    }

    /// <summary>
    /// Disable function
    /// </summary>
    private void OnDisable()
    {
        // Unity stops this object's coroutines when it is disabled, so the flag is cleared to let
        // OnEnable start the refresh again.
        _coroutineRunning = false;
    }

    /// <summary>
    /// Checks whether we have setup the sprite data or not
    /// </summary>
    /// <returns>true if we have valid spirte data, false otherwise</returns>
    private bool HasSetupSpriteData()
    {
        return Item != null;
    }

    /// <summary>
    /// Callback for what happens after acquiring a particular sigil
    /// </summary>
    /// <param name="item">The item the crest belongs to</param>
    /// <param name="sprite">The sprite of the crest</param>
    private void SetCraftItemCallback(ItemInfo item, UIAtlas.Sprite sprite)
    {
        // Some objects may be destroyed and released by the item manager, so just return if the sprite is null
        if (_sprite == null || sprite == null)
        {
            return;
        }

        UIAtlas atlas = _craftItemManager.GetAtlas();

        _sprite.atlas = atlas;
        _sprite.spriteName = sprite.name;
        _sprite.MarkAsChanged();
        _sprite.UpdateUVs(true);

        UIAtlas.Sprite atlasSprite = sprite;
        if (atlasSprite == null)
        {
            return;
        }

        bool useTexCoords = atlas.coordinates == UIAtlas.Coordinates.TexCoords;
        Rect rectInApi = atlasSprite.outer;
        int relatedSpriteWidth = Mathf.RoundToInt(Mathf.Abs(rectInApi.width * (useTexCoords ? atlas.texture.width : 1f)));
        int relatedSpriteHeight = Mathf.RoundToInt(Mathf.Abs(rectInApi.height * (useTexCoords ? atlas.texture.height : 1f)));
        // Scales to the configured height; for example, an atlas sprite 128 high and 96 wide with
        // a height of 64 gives scale 0.5, so 64 by 48.
        float spriteScale = relatedSpriteHeight > 0 ? _spriteHeight / relatedSpriteHeight : 1;

        // A height of zero or less keeps the atlas size.
        _sprite.height = _spriteHeight > 0 ? Mathf.RoundToInt(relatedSpriteHeight * spriteScale) : relatedSpriteHeight;
        _sprite.width = _spriteHeight > 0 ? Mathf.RoundToInt(relatedSpriteWidth * spriteScale) : relatedSpriteWidth;
        if (gameObject.activeInHierarchy)
        {
            // Coroutines cannot start on an inactive object, so the sprite stays at its current
            // alpha until re-enabled.
            StartCoroutine(FadeInCraftItem());
        }
    }

    /// <summary>
    /// Fades in a craft item to reduce "pop-in" when it is initially loaded
    /// </summary>
    /// <returns>An enumerator for the coroutine</returns>
    private IEnumerator FadeInCraftItem()
    {
        while (_sprite.color.a < 1.0f)
        {
            yield return null;
            // Alpha rises by three per second, so a full fade from 0 takes about a third of a
            // second.
            float a = Mathf.Clamp01(_sprite.color.a + (Time.deltaTime * 3));
            _sprite.color = new Color(1, 1, 1, a);
        }
    }

    /// <summary>
    /// Sets the sprite to the default, this is mainly used if we are in the middle of already showing a crest
    /// </summary>
    private void SetDefaultSprite()
    {
        _sprite.color = new Color(1, 1, 1, 0);
        UIAtlas atlas = _craftItemManager.GetAtlas();

        _sprite.atlas = atlas;
        // The sprite name "0" is used as the placeholder while the real crest loads.
        _sprite.spriteName = "0";
        _sprite.MarkAsChanged();
        _sprite.UpdateUVs(true);
    }

    /// <summary>
    /// Sets up the sprite on creation or after a context change, i.e changing the item we wish to use
    /// </summary>
    public void SetupSprite()
    {
        if (!_setup)
        {
            return;
        }
        
        // No setup data? Return
        if (!HasSetupSpriteData())
        {
            return;
        }

        // This call will make it go to the default atlas until it loads, just to prevent blackness and
        // crazy foundry logo from showing up all over the place
        if (!_craftItemManager.HasCraftConfig(Item, _noBG, _grayScale, _hiRes, _hasPip) && _craftItemManager.GetAtlas() != null)
        {
            SetDefaultSprite();
        }

        // Requested again on every call; the callback sets the sprite once it is ready, which may
        // be later.
        _craftItemManager.RequestCraftItem(Item, SetCraftItemCallback, _noBG, _grayScale, _hiRes, _hasPip);

        if (_spriteHeight > 0f)
        {
            Utilities.ScaleCrest(_sprite, _spriteHeight);
        }
    }

    public void ReleaseSprite()
    {
        Item = null;
    }

    /// <summary>
    /// Refreshes the sigil link by reloading the sigil periodically while active. This fixes some weird
    /// situations where sigils appeared as very faint or white because a sigil may try to query the
    /// sigil manager before a render texture is created/assigned.
    /// </summary>
    /// <returns>Enumerator for the sigil link coroutine</returns>
    private IEnumerator RefreshSigilLink()
    {
        _coroutineRunning = true;
        // this offset will prevent all sigils from refreshing at once, which causes a lot of trash noting and lag
        yield return new WaitForSeconds((transform.localPosition.x + Mathf.Abs(transform.localPosition.y * 10)) * 0.000001f);
        
        // Calls SetupSprite every 0.2 seconds while active, so a sprite loaded against a recreated
        // render texture is requested again.
        while (gameObject.activeInHierarchy)
        {
            SetupSprite();
            yield return new WaitForSeconds(0.2f);
        }
    }

    public void SetupItem(ItemInfo item)
    {
        SetupIfRequired();

        // Only a different item resets to the placeholder; the same item keeps the crest already
        // shown, without a flash.
        if (item.CompareTo(Item) != 0)
        {
            if (_craftItemManager != null && _craftItemManager.GetAtlas() != null)
            {
                SetDefaultSprite();
            }
        }

        Item = item;
        if (gameObject.activeInHierarchy)
        {
            SetupSprite();
        }
    }
}
