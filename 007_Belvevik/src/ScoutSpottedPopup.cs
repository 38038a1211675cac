/*
 * Popup widget telling the player that a scout was spotted. It fills its text from a localized
 * template and a label and keeps a map point. It offers a close button and a button that shows
 * that map point.
 */
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class ScoutSpottedPopup : MonoBehaviour, IPopupWidget
{
    [SerializeField] private UILabel _text;
    [SerializeField] private UIEventListener _closeButton;
    [SerializeField] private UIEventListener _gotoButton;

    //MapPoint data
    private MapPoint _mapPoint;

    public void CloseWindow(GameObject go)
    {
        // Hides the parent object rather than this one, so the popup's container closes with it.
        ClientSingleton.Instance.UIStateManager.HideUI(transform.parent.gameObject);
    }

    public void GotoScoutOwnerSettlement(GameObject go)
    {
        ClientSingleton.ShowMapPoint(_mapPoint);
    }

    /// <summary>
    /// Expects args[1] as the label string and args[2] as the MapPoint; args[0] is not read.
    /// </summary>
    public void SetData(params object[] args)
    {
        string label = (string)args[1];

        _mapPoint = (MapPoint)args[2];

        _text.text = string.Format(L10NUtils.Localize("popup_scout_text"), label);

        _closeButton.onClick += CloseWindow;
        _gotoButton.onClick += GotoScoutOwnerSettlement;
    }

    public bool IsImageGrayScale()
    {
        return false;
    }

    public bool ShowCloseButton()
    {
        return false;
    }

    public bool ShowImage()
    {
        return false;
    }

    public bool ShowGlow()
    {
        return false;
    }

    public string GetTexturePath()
    {
        return string.Empty;
    }

    public float GetBgHeight()
    {
        return 0;
    }
}
