using Belvevik.Lumberjack;
using UnityEngine;
using Belvevik.Kotr.Services.ClientConfig;

/// <summary>
/// Footer anchored at the screen bottom that slides in and out via its tween group.
/// </summary>
public class BottomFooter : MonoBehaviour {

	public Transform        _bottomAnchor;
	public Transform        _footerPanel;

	protected TweenGroup    _tweenGroup;
    protected bool _footerHidden = true;

    protected bool _isVisible = true;


    /// <summary>
    /// Allow visibility to be explicitly set by other modules.
    /// </summary>
    /// <param name="visible"></param>
    public void SetVisisble(bool visible) { _isVisible = visible; }

    /// <summary>
    /// Allow visibility to be retrieved by other modules.
    /// </summary>
    /// <returns>True if the bottom footer is visible.</returns>
    public bool IsVisisble() { return _isVisible && !_footerHidden; }
	
    protected virtual void Start()
    { 
		// Reparents by scene lookup, ignoring _bottomAnchor; it starts at y -500, off screen,
		// matching _footerHidden = true.
		_footerPanel.parent = GameObject.Find("BottomAnchor").transform;
        _footerPanel.transform.localPosition = new Vector3(0,-500,600);
        _footerPanel.transform.localScale = new Vector3(1,1,1);
        _tweenGroup = _footerPanel.GetComponent<TweenGroup>();
    }

    /// <summary>
    /// Show footer functionality.
    /// </summary>
    public void Show()
    {
        _tweenGroup.Play(true);
        _footerHidden = false;
    }

    /// <summary>
    /// Hide footer functionality.
    /// </summary>
    public void Hide()
    {
        _tweenGroup.Play(false);
        _footerHidden = true;
    }
}
