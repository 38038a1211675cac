/*
 * Realm-closed notice with a fixed advisor image. InitUIFromCache loads the texture through the
 * asset bundle manager, and ReturnUIToCache detaches it and unloads it. The confirm button hides
 * the screen. Show and hide play the tween group forward or backward and call the caller's
 * callback when it finishes.
 */
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using AssetBundleManager = Belvevik.AssetBundleManager.AssetBundleManager;

using UnityEngine;

public class RealmClosedScreen : MonoBehaviour, IUIManaged 
{
    [SerializeField] private UITexture _texture;
    [SerializeField] private TweenGroup _showHideTween;
    [SerializeField] private UIEventListener _confirmButton;
    private static readonly string TEX_PATH = "commanderImages/advisor_bust_01";
    private IUIStateManager _stateManager;
    private AssetBundleManager _assetManager;
    


    protected void Awake()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
        _assetManager = ClientSingleton.Instance.AssetBundleManager;
        // Unsubscribing before subscribing keeps just one click handler registered.
        _confirmButton.onClick -= OnCloseClick;
        _confirmButton.onClick += OnCloseClick;
    }
    private void OnCloseClick(GameObject go){
        _stateManager.HideUI(gameObject);
    }

    public void InitUIFromCache(params object[] args)
    {
        _texture.mainTexture = _assetManager.LoadAsset(TEX_PATH, typeof (Texture2D)) as Texture2D;
    }
    
    public void ShowUI(OnAnimationCompleted callback)
    {
        _showHideTween.onFinished = System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted),callback.Target,callback.Method) as TweenGroup.AllTweensCompleted;
		_showHideTween.Play(true);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        _showHideTween.onFinished = System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted),callback.Target,callback.Method) as TweenGroup.AllTweensCompleted;
		_showHideTween.Play(false);
    }
    
    public void ReturnUIToCache()
    {
        // The texture is detached from the widget before it is unloaded, so the widget holds no
        // reference to the released asset.
        Texture texture = _texture.mainTexture;
        _texture.mainTexture = null;
        _assetManager.UnloadAsset(texture);
    }

}
