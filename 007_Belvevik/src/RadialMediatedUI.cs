/*
 * Base for mediated UI that owns a radial menu. Start first hands the serialized menu object to
 * the subclass through MenuLoaded, then subscribes to the menu returned by GetMenu for state
 * changes and presses. ShowHideRadialMenu toggles the menu, dismisses every other RadialMenu in
 * the scene and freezes map interaction while the menu is up. State changes fan out to the
 * displayed and dismissed listeners, and a press reports the menu's MenuId to
 * radialMenuClickedCallback.
 */
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Events;

public abstract class RadialMediatedUI : MediatedUi
{
    public delegate void OnRadialMenuClicked(string menuID);
    public delegate void OnRadialMenuDisplayed();
    public delegate void OnRadialMenuDismissed();

    [SerializeField]
    private GameObject _radialMenuGO;

    private OnRadialMenuDisplayed _menuDisplayedCallback = null;
    private OnRadialMenuDismissed _menuDismissedCallback = null;
    public OnRadialMenuClicked radialMenuClickedCallback = null;

    /// <summary>
    /// Suppresses the dismissed listeners for the next kDismissed only; OnStateChange clears it
    /// after each dismissal.
    /// </summary>
    private bool _silentDismiss = false;

    public void SetSilentDismissal(bool silent)
    {
        _silentDismiss = silent;
    }

    protected virtual void Start()
    {
        // MenuLoaded runs before GetMenu, so a subclass can resolve its menu from the object
        // passed in.
        MenuLoaded( _radialMenuGO );
        GetMenu().AddStateListener( new OnStateChanged( OnStateChange ), true );
        GetMenu().SetMenuPressedHandler( new OnMenuPressed( HandleMenuPressed ) );
    }

    public void ShowHideRadialMenu(bool show)
    {
        if (show)
        {
            IRadialMenu menu = GetMenu();

            // Dismiss all menus except this one
            RadialMenu[] radialMenus = FindObjectsOfType(typeof(RadialMenu)) as RadialMenu[];
            foreach (RadialMenu r in radialMenus)
                if (!r.Equals(menu))
                    r.Dismiss();

            // With show true the call acts as a toggle: a visible menu is dismissed and map
            // interaction unfrozen.
            if (menu.IsVisible())
            {
                menu.Dismiss();

                DisablePan(false);
            }
            else
            {
                menu.Appear();

                DisablePan(true);
            }
        }
        else
        {
            // Only the hide path checks GetMenu for null.
            if (GetMenu() != null)
            {
                GetMenu().Dismiss();
            }

            DisablePan(false);
        }
    }

    public abstract IRadialMenu GetMenu();

    public void AddMenuDisplayedListener(OnRadialMenuDisplayed listener)
    {
        // Removing first keeps a listener from being added twice.
        _menuDisplayedCallback -= listener;
        _menuDisplayedCallback += listener;        
    }

    public void AddMenuDismissedListener(OnRadialMenuDismissed listener)
    {
        _menuDismissedCallback -= listener;
        _menuDismissedCallback += listener;
    }

    protected void OnStateChange(RadialState state)
    {
        switch (state)
        {
            // Both appeared states, with or without a selected segment, count as displayed.
            case RadialState.kAppearedNoSegmentSelected:
            case RadialState.kAppearedSegmentSelected:
                if (_menuDisplayedCallback != null)
                {
                    _menuDisplayedCallback();
                }
                break;
            case RadialState.kDismissed:
                if (_menuDismissedCallback != null && !_silentDismiss)
                {
                    _menuDismissedCallback();
                }
                _silentDismiss = false;
                break;
        }
    }

    protected void HandleMenuPressed()
    {
        if (radialMenuClickedCallback != null)
        {
            radialMenuClickedCallback(GetMenu().MenuId);
        }
    }

    protected void DisablePan( bool disable )
    {
        // Freezes both user-driven and code-driven map movement together.
        MapControl.TriggerFreezeUserMapInteraction( disable );
        MapControl.TriggerFreezeCodeMapInteraction( disable );
    }

    protected abstract string GetMenuId();
    protected abstract void MenuLoaded(GameObject menuObject);
}
