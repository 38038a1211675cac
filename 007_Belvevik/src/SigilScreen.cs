/*
 * Sigil editor screen driven by the UI state manager. ShowUI loads the player's current or default
 * config into the editor through SigilUI2Config and then plays the show tween. Accept reads the
 * edited config, stores it in both the regular and the large sigil managers, and then asks the
 * state manager to hide this screen, as Cancel does.
 */
using UnityEngine;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Sigil;
using Belvevik.Lumberjack;

public class SigilScreen : MonoBehaviour, IUIManaged
{
    public GameObject _acceptButton;
    public GameObject _cancelButton;

    [SerializeField]
    private TweenGroup _showHideTween;

    private IUIStateManager _stateManager;
    private SigilManager    _sigilManager;
    private SigilUI2Config  _sigilUI2Config;


    void Awake()
    {
        _stateManager       = ClientSingleton.Instance.UIStateManager;
        _sigilManager       = ClientSingleton.Instance.SigilManager;
        _sigilUI2Config     = GetComponent<SigilUI2Config>();

        // Only a warning is logged; the screen stays in use.
        if(_sigilUI2Config == null)
            Logger.LogUi(Belvevik.Lumberjack.LogLevel.WARN,"SigilScreen - Awake: no SigilUI2Config component found on my GO.");
    }

    // Use this for initialization
    void Start ()
    {
        // Removing each handler before adding it keeps a single subscription per button.
        _acceptButton.GetComponent<UIEventListener>().onClick -= OnAccept;
        _acceptButton.GetComponent<UIEventListener>().onClick += OnAccept;

        _cancelButton.GetComponent<UIEventListener>().onClick -= OnCloseWindow;
        _cancelButton.GetComponent<UIEventListener>().onClick += OnCloseWindow;
    }


    public void OnCloseWindow(GameObject button)
    {
        _stateManager.HideUI(gameObject);
    }

    public void OnAccept(GameObject button)
    {
        // Set new config and displayer for sigil
        _sigilManager.SetPlayerSigilConfig(_sigilUI2Config.GetConfig(),true);
        // GetConfig runs a second time, so the large manager receives its own SigilConfig object
        // with the same contents.
        ClientSingleton.Instance.SigilLargeManager.SetPlayerSigilConfig(_sigilUI2Config.GetConfig(),true);
        OnCloseWindow(button);
    }



    public void InitUIFromCache(params object[] args) { }

    public void ShowUI(OnAnimationCompleted callback)
    {
        
            // Set Config to this Screen
        _sigilUI2Config.SetConfigToScreen();

        // The two delegate types cannot be cast to each other, so a new TweenGroup delegate is
        // bound to the callback's Target and Method; the two signatures must match or
        // CreateDelegate throws.
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(true);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(false);
    }

    public void ReturnUIToCache() { }
}
