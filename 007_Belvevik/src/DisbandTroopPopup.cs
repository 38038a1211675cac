/*
 * Lets the player choose how many of one troop type to disband and sends the request through a
 * mediator. InitUIFromCache takes the unit id in args[0], shows the troop through one reused
 * visuals prefab, and creates the mediator if it is missing. SetData sets the range of the number
 * input from the number of troops available. The mediator reports back through DispandComplete,
 * which closes the popup, or DispandFailed, which only re-enables the button.
 */
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using UnityEngine;
using Belvevik.Kotr.Model;

public class DisbandTroopPopup : MediatedUi, IUIManaged
{
    [SerializeField]
    private UILabel _titleLabel;
    [SerializeField]
    private GameObject _troopHolder;
    [SerializeField]
    private NumberInput _numberInput;
    [SerializeField]
    private UINetworkImageButton _disbandButton;
    [SerializeField]
    private UIImageButton _closeButton;

    private TroopsVisuals _troopVisual;
    private int _unitId;
    private IUIStateManager _stateManager;
    private DisbandTroopPopupMediator _disbandTroopPopupMediator;

    /// <summary>
    /// The mediator can be created here or in InitUIFromCache, whichever runs first. The null check
    /// keeps a single instance.
    /// </summary>
    protected override void Awoken()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
        if (_mediator == null)
        {
            _mediator = new DisbandTroopPopupMediator(this);
            _disbandTroopPopupMediator = (DisbandTroopPopupMediator)_mediator;
        }

        UIEventListener.Get(_disbandButton.gameObject).onClick += DisbandClick;
        UIEventListener.Get(_closeButton.gameObject).onClick += CloseClick;
    }

    /// <summary>
    /// Passes 1 as the lowest value and the available count as the highest.
    /// </summary>
    public void SetData(int maxAvailableTroopsToDisband)
    {
        _numberInput.Setup(1, maxAvailableTroopsToDisband, maxAvailableTroopsToDisband, 1);
    }

    private void DisbandClick(GameObject go)
    {
        if (_disbandTroopPopupMediator != null)
        {
            // Sends the unit id from the last InitUIFromCache together with the number chosen in
            // the input.
            _disbandTroopPopupMediator.DisbandTroops(_unitId, _numberInput.CurrentValue);
        }
    }

    public void DispandFailed()
    {
        ResetUI();
    }

    public void DispandComplete()
    {
        // Ends the button's network wait before hiding, so a reused popup does not open with the
        // button still busy.
        _disbandButton.OnNetworkActivityComplete();
        _stateManager.HideUI(gameObject);
    }

    private void CloseClick(GameObject go)
    {
        _stateManager.HideUI(gameObject);
    }

    public void ResetUI()
    {
        _disbandButton.OnNetworkActivityComplete();
    }

    public void InitUIFromCache(params object[] args)
    {
        // Clears any network wait left from an earlier use before the popup shows again.
        ResetUI();

        if (_mediator == null)
        {
            _mediator = new DisbandTroopPopupMediator(this);
            _disbandTroopPopupMediator = (DisbandTroopPopupMediator)_mediator;
        }

        // Without a unit id the popup keeps whatever troop it showed before.
        if (args.Length >= 1)
        {
            _unitId = (int)args[0];
            _disbandTroopPopupMediator.SetTroopId(_unitId);
            UnitSpec unitSpec = _disbandTroopPopupMediator.GetUnitSpec(_unitId);

            // The visuals prefab is created the first time only, with its display flags set once,
            // and is updated with new data on later uses.
            if (_troopVisual == null)
            {
                _troopVisual = Belvevik.Shared.Utility.Utilities.InstantiatePrefab("TroopsVisuals", _troopHolder, true).GetComponent<TroopsVisuals>();
                _troopVisual.ShowEquipmentAndCosts(false, false, true);
            }

            _troopVisual.SetData(_unitId, unitSpec.BattleStats, unitSpec, true, 0);
            _troopVisual.OverrideOverlayPosition(0,-245);
        }
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
    }

    public void HideUI(OnAnimationCompleted callback)
    {
    }

    public void ReturnUIToCache()
    {
    }
}
