/*
 * Keeps a sprite at _fadeLevel alpha while the asset bundle manager reports ImmediateComplete as
 * false, checking every frame. Once that turns true, it sets full alpha and disables itself.
 */
using Belvevik.AssetBundleManager;
using Belvevik.Kotr.Services;
using UnityEngine;

public class FadeOutSpriteIfBundleNotPresent : MonoBehaviour
{
    [SerializeField]
    private UISprite _sprite;
    [SerializeField]
    private string _bundleName;
    private AssetBundleManager _assetManager;
    [SerializeField]
    private float _fadeLevel = 0.3f;
	// Use this for initialization
	void Start () 
    {
        if(_assetManager == null)
            _assetManager = ClientSingleton.Instance.AssetBundleManager;
        UpdateColor();
    }

    void Update()
    {
        UpdateColor();
    }

    private void UpdateColor()
    {
        bool semiFaded = !_assetManager.ImmediateComplete;
        Color newColor = _sprite.color;
        newColor.a = (semiFaded) ? _fadeLevel : 1.0f;
        _sprite.color = newColor;
        if (semiFaded == false)
        {
            // Disabling stops Update, so the sprite is never faded again afterward.
            enabled = false;
        }
    }
}
