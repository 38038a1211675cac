/*
 * Shows one troop slot as locked, empty or filled, with localized counts, name and image taken
 * from a TroopSlotDetails value. The first details given to SetTroopSlotDetails are kept as the
 * baseline that Reset restores. That first update forces the state visuals even when the state
 * equals the default, Locked. Hover plays the tween group forward or back, and each press is
 * passed with its pressed flag to the callbacks added through AddTappedCallback.
 */
using UnityEngine;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;


[RequireComponent(typeof(TweenGroup))]
public class TroopSlot : MonoBehaviour, ISlot, ITroopSlot
{
    //  Main Properties
    public GameObject _troopDetails, _lockedGroup, _emptySlotCapacity;

    public UISprite _slotBackground, _hoverOverFrameFilled, _hoverOverFrameNotFilled, _troopImage;

    public UILabel _lockedNumber, _armyPointsMaxQTY, _troopName, _troopQTY, _slotPointsFilled, _maxSlotPoints;

    /// <summary>
    /// Set once, on the first SetTroopSlotDetails call; later calls leave it unchanged.
    /// </summary>
    private TroopSlotDetails _initialDetails;
    private TroopSlotDetails _details;

    private TroopSlotState _currentState = TroopSlotState.Locked;

    private TweenGroup _tg;

    private SlotTapped _callBack;

    private int _slotIndex;
    private bool _initialDetailsSet;

    public void AddTappedCallback(SlotTapped delegateCallback)
    {
        // Removing before adding keeps each callback subscribed at most once.
        _callBack -= delegateCallback;
        _callBack += delegateCallback;
    }

    //  MONOBEHAVIOR START

    void Start()
    {
        // OnHover and ResetHover use this tween group, which is fetched here.
        _tg = gameObject.GetComponent<TweenGroup>();
    }

    private void OnHover(bool isOver)
    {
        _tg.Play(isOver);
    }

    public void Reset()
    {
        // Not forced: if the restored state equals the current one, the state visuals are left as
        // they are, but every label is refreshed.
        _details = _initialDetails;
        UpdateUI();
    }

    public void ResetHover()
    {
        _tg.Play(false);
    }

    private void OnPress(bool pressed)
    {
        if (_callBack != null)
        {
            _callBack(this, pressed);
        }
    }

    #region ITroopSlotImplementation

    public void SetIndex(int index)
    {
        _slotIndex = index;
    }

    public int GetSlotIndex()
    {
        return _slotIndex;
    }
    //  ISlotHolder holder...
    public string GetHolderId()
    {
        // Every TroopSlot reports the same holder id, whatever SlotHolder created it.
        return "commander";
    }

    public TroopSlotDetails GetTroopSlotDetails()
    {
        return _details;
    }

    public void SetTroopSlotDetails(TroopSlotDetails details)
    {
        if (!_initialDetailsSet)
        {
            _initialDetails = details;
        }

        _details = details;
        // The flag is read before it is set below, so only this first call passes true.
        UpdateUI(_initialDetailsSet == false);
        _initialDetailsSet = true;
    }

    private void UpdateUI(bool force = false)
    {
        if (_details.locked)
        {
            SetTroopSlotState(TroopSlotState.Locked, force);
        }
        else
        {
            // A locked slot stays Locked whatever its quantity. Otherwise a quantity of 0 means
            // Empty and 5 means Filled.
            SetTroopSlotState(_details.quanityTroop > 0 ? TroopSlotState.Filled : TroopSlotState.Empty, force);
        }

        // Every label is written regardless of state, including labels in groups the state hides.
        _lockedNumber.text = L10NUtils.LocalizeNumber(_details.unlockAt);
        _armyPointsMaxQTY.text = L10NUtils.LocalizeNumber(_details.armyPointsCapacity);
        // The localization key is unit_TRINITY_ followed by the troop id.
        _troopName.text = L10NUtils.Localize("unit_TRINITY_" + _details.troopId).ToUpperDigit();
        _troopQTY.text = L10NUtils.LocalizeNumber(_details.quanityTroop);
        _slotPointsFilled.text = L10NUtils.LocalizeNumber(_details.armyPointsFilled);
        _maxSlotPoints.text = L10NUtils.LocalizeNumber(_details.armyPointsCapacity);

        Utilities.ChangeSprite(_troopImage, _details.troopId + "_card");
    }

    private void SetTroopSlotState(TroopSlotState state, bool force = false)
    {
        // Skips re-applying visuals when the state is unchanged, unless forced.
        if (_currentState == state && !force)
        {
            return;
        }
        switch (state)
        {
            case TroopSlotState.Empty:
                _hoverOverFrameFilled.gameObject.SetActive(false);
                _hoverOverFrameNotFilled.gameObject.SetActive(true);
                _lockedGroup.SetActive(false);
                _troopDetails.SetActive(false);
                _emptySlotCapacity.SetActive(true);

                break;
            // Locked differs from Empty only in showing the locked group.
            case TroopSlotState.Locked:
                _hoverOverFrameFilled.gameObject.SetActive(false);
                _hoverOverFrameNotFilled.gameObject.SetActive(true);
                _lockedGroup.SetActive(true);
                _troopDetails.SetActive(false);
                _emptySlotCapacity.SetActive(true);
                break;
            case TroopSlotState.Filled:
                _hoverOverFrameFilled.gameObject.SetActive(true);
                _hoverOverFrameNotFilled.gameObject.SetActive(false);
                _lockedGroup.SetActive(false);
                _troopDetails.SetActive(true);
                _emptySlotCapacity.SetActive(false);
                break;
        }

        _currentState = state;
    }

    #endregion
}
