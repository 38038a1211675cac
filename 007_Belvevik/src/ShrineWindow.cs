/*
 * Shows a list of shrine tiles in one of two modes: shrines held by the player's alliance
 * (AllianceAndMe) or all shrines in the realm. ShrineWindowMediator keeps both lists and calls
 * NotifyHeldShrinesUpdated or NotifyRealmShrinesUpdated when new data arrives; the window redraws
 * only when that list matches the active filter. UpdateShrines turns tiles into ShrineWidgetData
 * rows for the DigitScrollList. In alliance mode it puts a summary row of combined shrine buffs
 * first. ShowUI asks the mediator for fresh data and starts WindowInit, which readies the list,
 * fills it one frame later and fades the rows in one after another.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Manager;

using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model.Info;

using System.Collections.Generic;
using System.Collections;
using System;
using Belvevik.Kotr.Buffs;
using UnityEngine;


// ShrineWindow
public class ShrineWindow : MediatedUi, IUIManaged
{
    /// <summary>
    /// AllianceAndMe reads the mediator's held-shrine list and adds the buff summary row. Realm
    /// reads the realm list with no summary row.
    /// </summary>
    public enum ShrineFilterMode { AllianceAndMe = 0, Realm }
    /// <summary>
    /// Receives the player id and the kingdom and alliance info that RequestShrineData fetches for
    /// a shrine's occupant.
    /// </summary>
    public delegate void ShrineDataCallback(string userId, KingdomInfo kingdomInfo, AllianceInfo allianceInfo);
    public delegate void ShrineDataCall(Tile shrine, ShrineDataCallback callback);
    public delegate void ViewShrineOnMapCall(int index, MapPoint location);

    [SerializeField]
    private RadioButton _allReportsButton;
    [SerializeField]
    private RadioButton _attackReportsButton;
    [SerializeField]
    private TweenGroup _showHideTween;
    [SerializeField]
    private UIImageButton _closeButton;
    [SerializeField]
    private DigitScrollList _itemList;
    [SerializeField]
    private UIPanel _itemsPanel;
    [SerializeField]
    private GameObject _noShrinesHolder;
    
    /// <summary>
    /// Makes WindowInit call _itemList.Init only on its first run, across every opening of the
    /// window.
    /// </summary>
    private bool _alreadyInit;
    private IUIStateManager _stateManager;
    private ShrineFilterMode _filter;
    private ShrineWindowMediator _shrineMediator;
    /// <summary>
    /// Summary row shown first in alliance mode. UpdateShrines inserts the current instance, and
    /// UpdateAllianceBuffs then swaps a new one into index 0.
    /// </summary>
    private ShrineWidgetData _buffObjectData = new ShrineWidgetData();


    /// <summary>
    /// Passed to AggregatorService with each player-info request. ShowUI sets it, and WindowInit
    /// clears it 8 seconds after its fade-in ends.
    /// </summary>
    private bool _firstSync = true;

    public ShrineWindow()
    {
    }

    protected override void Awoken()
    {
        _itemList.WidgetName = "ShrineWidget";

        // Both radio buttons share one handler; FilterChanged tells them apart by reference.
        _allReportsButton.onStateChange += FilterChanged;
        _attackReportsButton.onStateChange += FilterChanged;

        _stateManager = ClientSingleton.Instance.UIStateManager;

        // _mediator is the base-class field. The typed copy lets the window call the
        // shrine-specific getters, and it is ready before ShowUI uses it.
        _mediator = new ShrineWindowMediator(this);
        _shrineMediator = (ShrineWindowMediator)_mediator;
        _mediator.RegisterEvents();

        UIEventListener.Get(_closeButton.gameObject).onClick += CloseClick;
    }

    /// <summary>
    /// Handed to each normal row so the row can ask for its occupant's player, kingdom and alliance
    /// info. Only a conquerable, occupied tile triggers a request; for any other tile the callback
    /// is never called.
    /// </summary>
    private void RequestShrineData(Tile shrine, ShrineDataCallback callback)
    {
        if (shrine.IsConquerable() && shrine.ConquerableTileData.IsOccupied)
        {
            AggregatorService.GetAggregatePlayerInfo(shrine.ConquerableTileData.UserId, delegate(string userId, KingdomInfo kinfo, AllianceInfo ainfo)
            { 
                if (callback !=  null)
                    callback(userId, kinfo, ainfo);
            }, _firstSync);
        }
    }

    public void NotifyHeldShrinesUpdated()
    {
        // Skipped while the realm filter is active. The data stays in the mediator and is read
        // when the filter switches.
        if (_filter == ShrineFilterMode.AllianceAndMe)
            UpdateShrines(_shrineMediator.GetHeldShrines());
    }

    public void NotifyRealmShrinesUpdated()
    {
        if (_filter == ShrineFilterMode.Realm)
            UpdateShrines(_shrineMediator.GetRealmShrines());
    }

    private void FixPanels()
    {
        var widgets = _itemList.GetWidgetGameObjects();

        // Makes every row panel, and every panel under it including inactive ones, clip inside
        // _itemsPanel. Each panel is disabled while its clipping settings change and then enabled
        // again. GetComponentsInChildren also returns the row's own UIPanel, so that panel is set
        // twice.
        foreach (var go in widgets)
        {
            go.GetComponent<UIPanel>().enabled = false;
            go.GetComponent<UIPanel>().cascadeClipping = true;
            go.GetComponent<UIPanel>().parentClippingPanel = _itemsPanel;
            go.GetComponent<UIPanel>().enabled = true;
            UIPanel[] panels = go.GetComponentsInChildren<UIPanel>(true);
            for (int i = 0; i < panels.Length; i++)
            {
                panels[i].enabled = false;
                panels[i].cascadeClipping = true;
                panels[i].parentClippingPanel = _itemsPanel;
                panels[i].enabled = true;
            }
        }
    }

    /// <summary>
    /// Sums the buffs of all held shrines per buff value type and writes the result into the first
    /// list row. With no held shrines it returns at once and leaves the previous summary data in
    /// place.
    /// </summary>
    private void UpdateAllianceBuffs()
    {
        var heldShrines = _shrineMediator.GetHeldShrines();

        if (heldShrines.Count <= 0)
        {
            return;
        }

        var maxBuffValue = 0.5f;
        var totalBuffs = new Dictionary<int, BuffInfo>();
        foreach (var complex in heldShrines)
        {
            var shrineDescriptor = complex.ConquerableTileData.GetConquerableTileDescriptor<ShrineTileDescriptor>();
            // A later buff of the same type adds the running total to itself before it replaces
            // the stored entry. Shrines granting 0.2 and 0.15 of one type leave one entry of 0.35.
            // Value is changed on the BuffInfo objects that BuffService returns.
            foreach (var buffInfo in BuffService.GetBuffInfo(shrineDescriptor.BuffId))
            {
                if (totalBuffs.ContainsKey((int)buffInfo.ValueType))
                {
                    buffInfo.Value += totalBuffs[(int)buffInfo.ValueType].Value;
                }
                totalBuffs[(int)buffInfo.ValueType] = buffInfo;
            }
        }

        var allBuffs = new List<BuffInfo>();
        foreach (var buff in totalBuffs.Values)
        {
            // Each total is clamped to between -0.5 and 0.5, so a summed 0.6 becomes 0.5.
            buff.Value = Math.Max(Math.Min(buff.Value, maxBuffValue), -maxBuffValue);
            allBuffs.Add(buff);
        }

        _buffObjectData = new ShrineWidgetData
        {
            mode = ShrineWidget.Mode.EffectView,
            buffs = allBuffs,
            shrineCount = heldShrines.Count
        };

        // Index 0 is the summary row that UpdateShrines inserted in alliance mode, so this must
        // run after SetDataList.
        _itemList.UpdateElement(_buffObjectData, 0);
    }

    /// <summary>
    /// Rebuilds the whole list from the given tiles. With no tiles, the placeholder is shown and
    /// the items panel is hidden, even in alliance mode where the list still gets the summary row.
    /// </summary>
    public void UpdateShrines(List<Tile> shrines)
    {
        _noShrinesHolder.SetActive(shrines.Count == 0);
        _itemsPanel.gameObject.SetActive(shrines.Count != 0);

        var list = new List<object>();
        foreach (var shrine in shrines)
        {
            var obj = new ShrineWidgetData();
            obj.mode = ShrineWidget.Mode.NormalView;
            obj.shrine = shrine;
            obj.requestDataDelegate = RequestShrineData;
            obj.viewOnMapCallback = ViewOnMapClicked;
            list.Add(obj);
        }

        // The sort runs before the summary row is inserted, so that row stays first whatever the
        // comparer decides.
        list.Sort(new ShrineWidgetDataComparer());

        if(_filter == ShrineFilterMode.AllianceAndMe)
            list.Insert(0, _buffObjectData);
        _itemList.SetDataList(list);

        if (_filter == ShrineFilterMode.AllianceAndMe)
        {
            // The list already holds the previous summary object; this recomputes the buffs and
            // swaps the new object into row 0.
            UpdateAllianceBuffs();
        }
    }

    /// <summary>
    /// Closes the window and then moves the map view to the shrine; the row index is not used.
    /// </summary>
    private void ViewOnMapClicked(int index, MapPoint location)
    {
        Close();
        ClientSingleton.ShowMapPoint(location);
    }

    /// <summary>
    /// Runs when either radio button is checked or unchecked; only the newly checked button causes
    /// any change.
    /// </summary>
    private void FilterChanged(bool on, RadioButton button)
    {
        if (on)
        {
            // clear widgets, we don't know which ones we need yet.
            _itemList.SetDataList(new List<object>());
           
            if (button == _allReportsButton)
            {
                SetFilter(ShrineFilterMode.AllianceAndMe);
                // Fills the list now. If the window is active, SetFilter's WindowInit fills it
                // again one frame later and fades the rows in.
                UpdateShrines(_shrineMediator.GetHeldShrines());
            }
            else if (button == _attackReportsButton)
            {
                SetFilter(ShrineFilterMode.Realm);
                UpdateShrines(_shrineMediator.GetRealmShrines());
            }
        }
    }

    private void SetFilter(ShrineFilterMode filter)
    {
        _filter = filter;
        // A coroutine can only start on an active object. When the object is inactive, only the
        // filter is stored, and the WindowInit started by ShowUI reads it later.
        if (gameObject.activeInHierarchy)
            StartCoroutine(WindowInit());
    }

    private void Close()
    {
        _stateManager.HideUI(this.gameObject);
    }

    private void CloseClick(GameObject go)
    {
        Close();
    }

    /// <summary>
    /// Resets the window before it is shown again: alliance filter selected, list empty, and items
    /// panel disabled with alpha 0 until WindowInit re-enables it.
    /// </summary>
    public void InitUIFromCache(params object[] args)
    {
        _itemsPanel.enabled = false;
        _itemsPanel.alpha = 0;

        _buffObjectData = new ShrineWidgetData();

        _allReportsButton.isChecked = true;
        _attackReportsButton.isChecked = false;
        _filter = ShrineFilterMode.AllianceAndMe;
        _itemList.SetDataList(new List<object>());
    }

    /// <summary>
    /// Readies the list, hides all existing rows, waits one frame, fills the list from the active
    /// filter and then fades the rows in one by one.
    /// </summary>
    IEnumerator WindowInit()
    {
        _itemsPanel.enabled = true;
        if (!_alreadyInit)
        {
            _alreadyInit = true;
            _itemList.Init();
        }

        FixPanels();

        var widgets = _itemList.GetWidgetGameObjects();
        foreach (var widget in widgets)
        {
            widget.GetComponent<UIPanel>().alpha = 0;
            var panels = widget.GetComponentsInChildren<UIPanel>(true);
            for(int i = 0; i < panels.Length; i++)
                panels[i].alpha = 0;
        }


        yield return null;

        if (_filter == ShrineFilterMode.Realm)
            UpdateShrines(_shrineMediator.GetRealmShrines());
        else
            UpdateShrines(_shrineMediator.GetHeldShrines());

        float duration = 0.4f;
        var startTime = Time.time;
        // Each row starts its 0.4 s fade 0.1 s after the previous row, and the loop runs 0.1 s
        // past the last fade. With 3 rows the loop ends 0.7 s after start, and row 2 fades from
        // 0.2 s to 0.6 s.
        var endTime = duration + startTime + 0.1f * _itemList.GetWidgetGameObjects().Count;
        while (Time.time < endTime)
        {
            int index = 0;
            foreach (var widget in _itemList.GetWidgetGameObjects())
            {
                // Maps elapsed time within this row's window linearly onto alpha 0 to 1, and
                // applies it to the row panel and all its child panels.
                float alpha = Utilities.LinearMap(Time.time, startTime + index * 0.1f, startTime + index * 0.1f + duration, 0, 1);
                widget.GetComponent<UIPanel>().alpha = alpha;
                UIPanel[] panels = widget.GetComponentsInChildren<UIPanel>(true);
                for (int i = 0; i < panels.Length; i++)
                    panels[i].alpha = alpha;
                index++;
            }
    
            yield return null;
        }

        // _firstSync stays true for 8 more seconds after the fade; after that, requests pass
        // false.
        yield return new WaitForSeconds(8f);

        _firstSync = false;
    }
    #region IUIManaged

    public void ShowUI(OnAnimationCompleted callback)
    {
        _firstSync = true;
        _shrineMediator.ForceDataUpdates();
        StartCoroutine(WindowInit());
        // Converts the caller's OnAnimationCompleted into the tween's delegate type with the same
        // target and method. Delegate.CreateDelegate throws if that method cannot bind to the
        // type, and a null callback fails at callback.Target.
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(true);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(false);
    }

    public void ReturnUIToCache() { 
    }

    #endregion
}
