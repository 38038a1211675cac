/*
 * Three radio buttons set the settlement or world map zoom to fixed normalized levels: 0.01, 0.67
 * and 1.0. A click sets _zoomChanging for 0.1 s so that the zoom change it causes leaves the
 * buttons alone, while any other zoom change unchecks all three. The 0.67 level is applied 0.1 s
 * after Start.
 */
using UnityEngine;
using System.Collections;
using Belvevik.Kotr.Services;

public class ZoomHudWidget : MonoBehaviour
{
    [SerializeField] RadioButton _minusButton;
    [SerializeField] RadioButton _zoomButton;
    [SerializeField] RadioButton _plusButton;

    bool _zoomChanging;
 
    void Awake()
    {
        // Removing before adding keeps exactly one subscription of each handler.
        _minusButton.gameObject.GetComponent<UIEventListener>().onClick -= OnMinusClick;
        _minusButton.gameObject.GetComponent<UIEventListener>().onClick += OnMinusClick;

        _zoomButton.gameObject.GetComponent<UIEventListener>().onClick -= OnZoomClick;
        _zoomButton.gameObject.GetComponent<UIEventListener>().onClick += OnZoomClick;

        _plusButton.gameObject.GetComponent<UIEventListener>().onClick -= OnPlusClick;
        _plusButton.gameObject.GetComponent<UIEventListener>().onClick += OnPlusClick;
    }

    void Start()
    {
        Belvevik.Kotr.Events.SettlementControl.OnZoomChange -= OnZoomChanged;
        Belvevik.Kotr.Events.SettlementControl.OnZoomChange += OnZoomChanged;

        Invoke("SetStartZoom",.1f);
    }

    /// <summary>
    /// There is no OnDisable, so the zoom subscription stays in place while the widget is disabled
    /// and is removed only in OnDestroy. Because the subscription removes before adding,
    /// re-enabling does not register the handler twice.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(Enabled());
    }

    IEnumerator Enabled()
    {
        yield return new WaitForSeconds(0.1f);

        FixZoomButtons();
    }

    void FixZoomButtons()
    {
        Belvevik.Kotr.Events.SettlementControl.OnZoomChange -= OnZoomChanged;
        Belvevik.Kotr.Events.SettlementControl.OnZoomChange += OnZoomChanged;
    }

    void OnDestroy()
    {
        Belvevik.Kotr.Events.SettlementControl.OnZoomChange -= OnZoomChanged;
    }

    /// <summary>
    /// Ignores changes that arrive while a click is settling, and otherwise unchecks whichever
    /// buttons are checked.
    /// </summary>
    void OnZoomChanged(float value)
    {
		if(_zoomChanging)
			return;
		
        if(_minusButton.isChecked)
            _minusButton.isChecked = false;

        if (_zoomButton.isChecked)
            _zoomButton.isChecked = false;

        if (_plusButton.isChecked)
            _plusButton.isChecked = false;

    }

    void SetStartZoom()
    {
        OnZoomClick(_zoomButton.gameObject);
    }

    void OnMinusClick(GameObject go)
    {
        _zoomChanging = true;
        // The scene name picks the zoom controller: MapTouchCapture on the world map, PanZoom
        // elsewhere.
        if (ClientSingleton.Instance.TransitionManager.GetCurrentSceneName() == "worldmap")
            MapTouchCapture.SetZoomNormalized(0.01f);
        else
            PanZoom.SetZoomNormalized(0.01f);
        // Clearing the flag 0.1 s later gives the zoom change from this click time to arrive while
        // the flag is still set. A change arriving after that clears the buttons.
        Invoke("CancelZoomChangedFlag", 0.1f);
    }

    void OnPlusClick(GameObject go)
    {
        _zoomChanging = true;
        if (ClientSingleton.Instance.TransitionManager.GetCurrentSceneName() == "worldmap")
            MapTouchCapture.SetZoomNormalized(1.0f);
        else
            PanZoom.SetZoomNormalized(1.0f);
        Invoke("CancelZoomChangedFlag", 0.1f);
    }

    void OnZoomClick(GameObject go)
    {
        _zoomChanging = true;
        if (ClientSingleton.Instance.TransitionManager.GetCurrentSceneName() == "worldmap")
            MapTouchCapture.SetZoomNormalized(0.67f);
        else
            PanZoom.SetZoomNormalized(0.67f);
        Invoke("CancelZoomChangedFlag", 0.1f);
    }

    void CancelZoomChangedFlag()
    {
        _zoomChanging = false;
    }
}
