/*
 * Realm-closing warning with a countdown. InitUIFromCache writes the current remaining time from
 * WorldMapService and loads the image through ResourcesLoad. ShowUI plays the show tween and, when
 * a time label exists, starts a coroutine that reads the remaining time again once per second.
 * ReturnUIToCache detaches and unloads the image, and the confirm button hides the screen.
 */
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Services;
using System.Collections;
using Belvevik.StateManager.API;
using Belvevik.AssetBundleManager;

using AssetBundleManager = Belvevik.AssetBundleManager.AssetBundleManager;

using UnityEngine;

public class RealmClosingScreen : MediatedUi, IUIManaged 
{
    [SerializeField] private UILabel _timeRemaining;
    [SerializeField] private UITexture _texture;
    [SerializeField] private TweenGroup _showHideTween;
    [SerializeField] private UIEventListener _confirmButton;
    private static readonly string TEX_PATH = "devourers_mob";
    private IUIStateManager _stateManager;
    private AssetBundleManager _assetManager;
    

    /// <summary>
    /// Write-only property: setting it formats the value with LocalizeTime into the label, and does
    /// nothing when no label is assigned.
    /// </summary>
    public long TimeRemaining
    {
        set
        {
            if(_timeRemaining != null){_timeRemaining.text = L10NUtils.LocalizeTime(value);}
        }
    }

    protected override void Awoken()
    {
        base.Awoken();
        _stateManager = ClientSingleton.Instance.UIStateManager;
        _assetManager = ClientSingleton.Instance.AssetBundleManager;
        _confirmButton.onClick -= OnCloseClick;
        _confirmButton.onClick += OnCloseClick;
    }

    private void OnCloseClick(GameObject go){
        _stateManager.HideUI(gameObject);
    }

    IEnumerator UpdateTimeRemaining()
    {
        // The loop has no exit of its own; it runs until the coroutine is stopped or its
        // GameObject is deactivated or destroyed.
        while(true)
        {
            // The time is read from the service on each tick, not counted down locally, so the
            // label follows the service value.
            TimeRemaining = WorldMapService.GetOurRealmTimeRemaining();
            yield return new WaitForSeconds(1);
        }
    }

    public void InitUIFromCache(params object[] args)
    {
        TimeRemaining = WorldMapService.GetOurRealmTimeRemaining();
        _texture.mainTexture = _assetManager.ResourcesLoad(TEX_PATH, typeof (Texture2D)) as Texture2D;
    }
    
    public void ShowUI(OnAnimationCompleted callback)
    {
        _showHideTween.onFinished = System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted),callback.Target,callback.Method) as TweenGroup.AllTweensCompleted;
		_showHideTween.Play(true);
        // Like the setter, this checks for a label; without one the coroutine is not started.
        if(_timeRemaining != null) {StartCoroutine(UpdateTimeRemaining());}
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        _showHideTween.onFinished = System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted),callback.Target,callback.Method) as TweenGroup.AllTweensCompleted;
		_showHideTween.Play(false);
    }
    
    public void ReturnUIToCache()
    {
        Texture texture = _texture.mainTexture;
        _texture.mainTexture = null;
        _assetManager.UnloadAsset(texture);
    }

}
