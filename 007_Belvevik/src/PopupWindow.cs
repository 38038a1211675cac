/*
 * Generic popup frame. InitUIFromCache destroys any earlier content and instantiates the prefab
 * named by args[0] as a child. It resets the frame layout, then passes the whole args array to
 * that prefab's IPopupWidget. The widget's answers set the background size, show or hide the close
 * button and glow, and choose whether to load an image with the normal or grayscale shader. The
 * loaded texture is kept until ReturnUIToCache unloads it.
 */
using UnityEngine;

using Belvevik.StateManager.API;

using Belvevik.AssetBundleManager;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.UI;


public class PopupWindow : MonoBehaviour, IUIManaged {
	[SerializeField]
	private UISprite _bg;
	[SerializeField]
	private UITexture _image;
	[SerializeField]
	private UISprite _glow;
	[SerializeField]
	private UnityEngine.Color _glowNormalColor;
	[SerializeField]
	private UnityEngine.Color _glowLockedColor;
	[SerializeField]
	private UIEventListener _listener;
	[SerializeField]
	private Shader _grayScale;
	[SerializeField]
	private Shader _normal;
	[SerializeField]
	private TweenGroup _showHideTween;

	private IUIStateManager _stateManager;
	private AssetBundleManager _assetManager;
	private Texture _texImage;
	private GameObject _widget;

	void Awake(){
		_stateManager = ClientSingleton.Instance.UIStateManager;
		_assetManager = ClientSingleton.Instance.AssetBundleManager;
		_listener.onClick += OnCloseClick;
	}
	
	public void OnCloseClick(GameObject go){
		_stateManager.HideUI(gameObject);
	}

	public void SetTextureActive(bool active){
		_image.gameObject.SetActive(active);
	}

	public void InitUIFromCache(params object[] args){
		// Old content is removed at once, so reusing the frame never stacks several widgets under
		// it.
		if(_widget != null){
			DestroyImmediate(_widget);
		}

		// With no args the frame stays empty.
		if(args.Length == 0){
			return;
		}
		
		_widget = Utilities.InstantiatePrefab((string)args[0], gameObject, true);
		_widget.transform.localPosition = new Vector3(0, 0, -10);
		// The default layout is set again on every init, because an earlier widget may have moved
		// or resized the image and background.
		_image.transform.localPosition = new Vector3(-256, 55, -40);
		_image.width = 190;
		_image.height = 320;

		if(_bg != null){
			_bg.transform.localPosition = new Vector3(0, +236, 5);
			_bg.width = 948;
			_bg.height = 470;
		}
		
		IPopupWidget widget = _widget.GetComponent(typeof(IPopupWidget)) as IPopupWidget;
		// The widget gets the full array, args[0] included, so its own data starts at args[1].
		widget.SetData(args);
		
		// A non-zero height resizes the background and centres the image on it vertically; a
		// height of 600 gives a 600-high background and an image y of 300.
		if(!Mathf.Approximately(widget.GetBgHeight(), 0)){
			if(_bg != null){
				_bg.height = Mathf.RoundToInt(widget.GetBgHeight());
			}
			
			Vector3 pos = _image.transform.localPosition;
			_image.transform.localPosition = new Vector3(pos.x, widget.GetBgHeight() * 0.5f, pos.z);
		}
		
		_listener.gameObject.SetActive(widget.ShowCloseButton());
		
		if(_image != null){
			_image.enabled = widget.ShowImage();
			if(widget.ShowImage() && !string.IsNullOrEmpty(widget.GetTexturePath())){
				_texImage = _assetManager.LoadAsset(widget.GetTexturePath(), typeof(Texture2D)) as Texture2D;
				_image.shader = widget.IsImageGrayScale() ? _grayScale : _normal;
				_image.mainTexture = _texImage;
				_image.color = Color.white;
				
				if(_glow != null){
					_glow.RadialInnerColor = widget.IsImageGrayScale() ? _glowLockedColor : _glowNormalColor;
				}

				if(!Mathf.Approximately(widget.GetBgHeight(), 0)){
					Vector3 pos = _image.transform.localPosition;
					// With a custom background height, the image y comes from the texture height:
					// a 320-pixel-high texture gives 320 * 0.5 - 45 = 115.
					_image.transform.localPosition = new Vector3(pos.x, _texImage.height * 0.5f - 45, pos.z);
				}

				// The image takes the texture's own size, replacing the default 190 by 320.
				_image.width = _texImage.width;
				_image.height = _texImage.height;
			}
		}

		if(_glow != null){
			_glow.enabled = widget.ShowGlow();
		}
	}
	
	public void ShowUI(OnAnimationCompleted callback){
		_showHideTween.onFinished = System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted),callback.Target,callback.Method) as TweenGroup.AllTweensCompleted;
		_showHideTween.Play(true);	
	}

	public void HideUI(OnAnimationCompleted callback){
		_showHideTween.onFinished = System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted),callback.Target,callback.Method) as TweenGroup.AllTweensCompleted;
		_showHideTween.Play(false);
	}
	
	public void ReturnUIToCache(){
		// The texture is unloaded only if one was loaded, and the reference is then cleared so a
		// later call does not unload it again.
		if(_texImage != null){
			_assetManager.UnloadAsset(_texImage);
			_texImage = null;
		}
	}
}
