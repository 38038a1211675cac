/*
 * Shows the move-kingdom panel: a cancel listener and a premium confirm button that displays the
 * WorldMapManager's move cost. Awake builds the button, loads the click sound and looks up the map
 * manager among the state manager's scene components. The HUD is hidden while the panel shows and
 * restored when it hides. Confirm asks the map manager to move the kingdom and plays the sound;
 * cancel returns the map to normal mode.
 */
using UnityEngine;

using Belvevik.Kotr.Services;
using Belvevik.Kotr.Controller;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Lumberjack;

using Logger = Belvevik.Lumberjack.Logger;

public class MoveKingdomScreen : MonoBehaviour, IUIManaged
{
    [SerializeField] private UIEventListener _moveKingdomCancel;
    [SerializeField] private string _moveClickSoundName;
    private PremiumButton _moveKingdomGold;
    private AudioClip _moveClickSound;
    private IUIStateManager _stateManager;
    private WorldMapManager _mapManager;
    private AudioManager _audioManager;

    /// <summary>
    /// Showing or hiding the confirm button through this setter also refreshes the cost it
    /// displays.
    /// </summary>
    public bool ConfirmActive
    {
        get
        {
            return _moveKingdomGold.gameObject.activeSelf;
        }
        set
        {
            _moveKingdomGold.gameObject.SetActive(value);
            SetMoveKingdomCost();
        }
    }

    private void Awake()
    {
        // The premium button is instantiated as a child of this screen and placed at a fixed local
        // offset.
        _moveKingdomGold = Utilities.InstantiatePrefab("PremiumbuttonWidget", gameObject,true).GetComponent<PremiumButton>();
        _moveKingdomGold.transform.localPosition = new Vector3(112, 0, -5);
        _moveKingdomGold.PremiumButtonType = PremiumButton.ButtonType.Premium;
        _moveClickSound = ClientSingleton.Instance.AssetBundleManager.LoadAsset(_moveClickSoundName, typeof(AudioClip)) as AudioClip;
        _stateManager = ClientSingleton.Instance.UIStateManager;
        // When no WorldMapManager is registered, a fatal log is written and _mapManager stays
        // null.
        if(_stateManager != null && _stateManager.SceneComponents.ContainsKey("WorldMapManager"))
        {
            _mapManager = (WorldMapManager)_stateManager.SceneComponents["WorldMapManager"];
        }
        else
        {
            Logger.LogUi(LogLevel.FATAL, "MoveKingdomScreen Awake: could not access WorldMapManager");
        }
        _audioManager = ClientSingleton.Instance.AudioManager;
        
        // Each handler is removed before it is added, so at most one subscription of each exists.
        _moveKingdomCancel.onClick -= OnCancel;
        _moveKingdomGold.OnClick -= OnConfirm;
        _moveKingdomCancel.onClick += OnCancel;
        _moveKingdomGold.OnClick += OnConfirm;
    }

    private void SetMoveKingdomCost()
    {
        _moveKingdomGold.ResetButton();
        _moveKingdomGold.PremiumValue = _mapManager.GetMoveKingdomCost();
    }

    public void ResetUI()
    {
        SetMoveKingdomCost();
    }

    public void InitUIFromCache(params object[] args)
    {
        // ResetUI sets the cost, and the ConfirmActive setter sets it again; the panel starts with
        // the confirm button hidden.
        ResetUI();
        ConfirmActive = false;
    }

	/// <summary>
	/// The cost from the map manager is set on the button while the screen is shown.
	/// </summary>
	public void ShowUI(OnAnimationCompleted callback)
    {
        _stateManager.SetHudActive(false);
		int localKingdomCost = _mapManager.GetMoveKingdomCost();
        _moveKingdomGold.PremiumValue = localKingdomCost;
    }
	
	public void HideUI(OnAnimationCompleted callback)
    {
        _moveKingdomGold.ResetButton();
        _stateManager.SetHudActive(true);
    }

    public void ReturnUIToCache()
    {
    }

    void OnCancel(GameObject button)
    {
        if(_mapManager.Mode != WorldMapManager.MapMode.Normal)
        {
            _mapManager.Mode = WorldMapManager.MapMode.Normal;
        }
    }

    void OnConfirm(GameObject button)
    {
        _mapManager.OnConfirmMoveKingdom();
        PlaySound();
    }

    public void PlaySound()
    {
        _audioManager.PlaySoundClip(_moveClickSound);
    }
}
