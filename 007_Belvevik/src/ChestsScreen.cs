/*
 * Screen that switches between a chest list, filtered by the special or general radio button, and
 * a details view of a single chest, under the UI state manager. Awake wires up the buttons, list
 * selection and chest events. InitUIFromCache creates the cached mediators and chooses the
 * starting mode. A completed purchase returns to the last list mode and, when a definition is
 * supplied, shows a purchase popup. Showing and hiding play the same tween group forward or
 * backward.
 */
using System;
using UnityEngine;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;

[RequireComponent(typeof(CachedUIMediatorManager))]
public class ChestsScreen : MonoBehaviour, IUIManaged {
	
	public static readonly string RES_ID = "ChestsScreen";

	[SerializeField]
    private UIEventListener _backButton;

    [SerializeField]
    private GameObject _chestsListGroup;

    [SerializeField]
    private GameObject _chestDetailsGroup;
    
    [SerializeField]
    private ChestDetailsScreen _chestDetailsScreen;

    [SerializeField]
    private UIEventListener _closeButton;

    [SerializeField]
    private RadioButton _specialButton;

    [SerializeField]
    private RadioButton _generalButton;

    [SerializeField]
    private TweenGroup _showHideTween;
    
    [SerializeField]
    private ChestsList _chestsList;

    private IUIStateManager _stateManager;
    
    private CachedUIMediatorManager _cacheMediatorManager;
    
    private ChestViewMode _viewModeUsed;
    
    /// <summary>
    /// Remembers which list filter was showing before CHEST_DETAILS was entered, so the back button
    /// and a purchase return to it.
    /// </summary>
    private ChestViewMode _lastListModeUsed;

    public enum ChestViewMode {
        LIST_SPECIAL,
        LIST_GENERAL,
        CHEST_DETAILS
    }

    /// <summary>
    /// Set in Start. Until then ChangeMode only toggles groups and buttons, without resetting the
    /// scroll or refreshing the list.
    /// </summary>
    private bool _started;
    
    private void Start() {
        _started = true;
    }

    private void Awake() {
        ChestEvents.OnChestBought += OnChestBought;
         _backButton.onClick += ChangeModeBackToList;
        _specialButton.onStateChange += FilterChanged;
        _generalButton.onStateChange += FilterChanged;
        _stateManager             = ClientSingleton.Instance.UIStateManager;
        _closeButton.onClick += CloseClick;
        // Removing the handler before adding it leaves exactly one registration of it on the
        // static event.
        Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnUIHiddenDelegate -=  OnUIHidden;
        Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnUIHiddenDelegate +=  OnUIHidden;
        _cacheMediatorManager = gameObject.GetComponent<CachedUIMediatorManager>();
        _cacheMediatorManager.InitWidgetList();
        _chestsList.OnChestRowSelected +=ChestRowSelected;
    }
    
    private void ChangeModeBackToList(GameObject button) {
        if(_viewModeUsed == ChestViewMode.CHEST_DETAILS) {
            ChangeMode(_lastListModeUsed);
        }
    }

    private void OnDestroy() {
        // A destroyed list compares equal to null under Unity's equality, so it is checked before
        // unsubscribing.
        if(_chestsList!=null) {
            _chestsList.OnChestRowSelected -=ChestRowSelected;
        }
        ChestEvents.OnChestBought -= OnChestBought;
        Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnUIHiddenDelegate -= OnUIHidden;
        _specialButton.onStateChange -= FilterChanged;
        _generalButton.onStateChange -= FilterChanged;
        _closeButton.onClick -= CloseClick;
    }
    
    private void OnUIHidden(string resId, string resIdOnTop) {
    }

    
    
    private void ChestRowSelected(ChestRow row) {
        
        ChangeMode(ChestViewMode.CHEST_DETAILS);
        // The details view gets the selected row's definition and the list's AttemptBuy as its buy
        // action, so a purchase made from details goes through the list.
        _chestDetailsScreen.Setup(row.CurrentChestDefintion, _chestsList.AttemptBuy);    
    }
    
    private void ChangeMode(ChestViewMode mode) {
        
        // The outgoing mode is saved only if it is a list mode. For example, LIST_GENERAL to
        // CHEST_DETAILS saves LIST_GENERAL, and a later back press returns there.
        if(_viewModeUsed == ChestViewMode.LIST_GENERAL || _viewModeUsed == ChestViewMode.LIST_SPECIAL) {
            _lastListModeUsed = _viewModeUsed;
        }
        
        switch(mode) {
            case ChestViewMode.LIST_SPECIAL:
                _chestsListGroup.SetActive(true);
                _chestDetailsGroup.SetActive(false);
                // This keeps the radio buttons matching the mode when the mode is set from code,
                // for example from InitUIFromCache.
                if(!_specialButton.isChecked) {
                    _specialButton.isChecked = true;
                }
                _chestsList.SpecialMode = true;
                if(_started) {
                    _chestsList.ResetScroll();
                    _chestsList.Refresh();   
                }
                break;
            case ChestViewMode.LIST_GENERAL:
                _chestsListGroup.SetActive(true);
                _chestDetailsGroup.SetActive(false);
                if(!_generalButton.isChecked) {
                    _generalButton.isChecked = true;
                }
                _chestsList.SpecialMode = false;
                if(_started) {
                    _chestsList.ResetScroll();
                    _chestsList.Refresh();
                }
                break;
            case ChestViewMode.CHEST_DETAILS:
                _chestsListGroup.SetActive(false);
                _chestDetailsGroup.SetActive(true);
                break;
        }
        // The mode is stored last, so the check at the top of the method compares against the mode
        // being left.
        _viewModeUsed = mode;
        
    }

    private void FilterChanged(bool on, RadioButton button) {
        // Only the button that turns on causes a mode change; the button turning off is ignored.
        if(on) {
            if(button == _specialButton) {
                ChangeMode(ChestViewMode.LIST_SPECIAL);
            } else if(button == _generalButton) {
                ChangeMode(ChestViewMode.LIST_GENERAL);
            }
        }
    }

    private void CloseClick(GameObject go) {
        _stateManager.HideUI(gameObject);
    }
    
    public void InitUIFromCache(params object[] args)
    {
        _cacheMediatorManager.CreateMediators();
        // A single argument is read as a boxed int holding a ChestViewMode value; any other
        // argument count starts on LIST_SPECIAL. For example, args {2} opens CHEST_DETAILS.
        if(args!= null && args.Length==1) {
            ChangeMode((ChestViewMode)((int)args[0]));
            
        } else {
            ChangeMode(ChestViewMode.LIST_SPECIAL);
        }
        
    }

    private void OnChestBought(ChestOrder boughtChest, ChestDefinition def)
    {  
        if(_viewModeUsed == ChestViewMode.CHEST_DETAILS) {
            ChangeMode(_lastListModeUsed);   
        }
        // Without a definition no popup is shown, but the mode change above still happens.
        if(def!=null) {
            string playerPieces = ChestDetailsScreen.ColoredListings(boughtChest.PlayerContents);
            string alliancePieces = ChestDetailsScreen.ColoredListings(boughtChest.AllianceContents);
            // A leading '#' is removed from the colour so the title becomes NGUI colour markup;
            // for example, '#ff0000' and 'Gold' give '[ff0000]Gold[-]'.
            string header = string.Format("[{0}]{1}[-]",def.Color.StartsWith("#") ? def.Color.Substring(1) : def.Color, def.Title);
            GameObject go = _stateManager.InstantiateUI(ChestPurchasedPopup.RES_ID, header, playerPieces, alliancePieces, def.Id);
            _stateManager.ShowUI(go);
        }

    }

    public void ShowUI(OnAnimationCompleted callback) {
        // The state manager's callback is rebuilt as the tween group's delegate type, with the
        // same target and method, so it runs when all the tweens finish.
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)(Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method));
        _showHideTween.Play(true);
    }

    public void HideUI(OnAnimationCompleted callback) {
        
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)(Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method));
        // Playing the group in reverse hides the screen using the show animation run backwards.
        _showHideTween.Play(false);
        
        
    }
    public void ReturnUIToCache()
    {
        // Resets the mediators that InitUIFromCache created when the screen goes back to the
        // cache.
        _cacheMediatorManager.ResetMediators();
    }
}
