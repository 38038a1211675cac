/*
 * Scrolling list backed by a fixed pool of 40 ChestRow instances created in Awoken, each wired for
 * dragging, clipping, buying and clicking. A ChestsMediator created in InitWidgetMediator supplies
 * the data: a coroutine polls UpdateWithStaleChests every two seconds until it reports loaded
 * chests, and UpdateChests fills the rows. Buy requests go from the rows through AttemptBuy to the
 * mediator. BoughtChest and FailedToBuyChest pass results on to ChestEvents, whose handlers reset
 * the rows' gold buttons. SpecialMode, true by default, chooses whether special or normal chests
 * are listed.
 */
using System.Collections;
using System.Collections.Generic;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using UnityEngine;

public class ChestsList : MediatedUi, IMediatedWidget
{
  public ChestsList.ChestRowSelectedDelegate OnChestRowSelected;
  [SerializeField]
  private UIDraggablePanel _dragPanel;
  [SerializeField]
  private UIPanel _clipPanel;
  [SerializeField]
  private UIGrid _holder;
  [SerializeField]
  private GameObject _normalGroup;
  [SerializeField]
  private GameObject _waitingGroup;
  [SerializeField]
  private GameObject _noChests;
  private List<ChestRow> _rows;
  private IUIStateManager _stateManager;
  private int _unreadCount;
  private bool _hasModelLoadedLiveChests;
  private static readonly int MAX_CHESTS = 40;

  public bool SpecialMode { get; set; }

  protected override void Awoken()
  {
    base.Awoken();
    this.SpecialMode = true;
    this._stateManager = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;
    // The pool size caps how many chests can be shown. Rows start inactive until UpdateChests uses
    // them.
    this._rows = new List<ChestRow>(ChestsList.MAX_CHESTS);
    for (int index = 0; index < ChestsList.MAX_CHESTS; ++index)
    {
      ChestRow component = Utilities.InstantiatePrefab("ChestRow", this._holder.gameObject, true).GetComponent<ChestRow>();
      component.GetComponent<UIDragPanelContents>().draggablePanel = this._dragPanel;
      component.SetClipping(this._clipPanel);
      component.AttemptBuyChest += new ChestRow.BuyChestDelegate(this.AttemptBuy);
      UIEventListener.Get(component.gameObject).onClick += new UIEventListener.VoidDelegate(this.ChestSelected);
      component.gameObject.SetActive(false);
      this._rows.Add(component);
    }
    this.StartCoroutine(this.KeepCheckForData());
    // Shows the waiting group until UpdateChests clears it.
    this.Loading = true;
  }

  private void OnEnable()
  {
    this.Refresh();
  }

  /// <summary>
  /// Without a mediator the loop just keeps waiting. It stops once UpdateWithStaleChests returns
  /// true.
  /// </summary>
  private IEnumerator KeepCheckForData()
  {
    while (!this._hasModelLoadedLiveChests)
    {
      if (this._mediator != null)
        this._hasModelLoadedLiveChests = (this._mediator as Belvevik.Kotr.View.Chests.Mediators.ChestsMediator).UpdateWithStaleChests();
      yield return new WaitForSeconds(2f);
    }
  }

  /// <summary>
  /// Looks first among the pooled rows, including inactive ones that keep their last ChestId. If
  /// none matches, it looks in the mediator's stale definitions, which needs a mediator. If neither
  /// matches, def stays null, and ChestRow then resets every row's gold button.
  /// </summary>
  public void BoughtChest(Belvevik.Kotr.Model.Items.ChestOrder boughtChest)
  {
    Belvevik.Kotr.Model.Items.ChestDefinition def = (Belvevik.Kotr.Model.Items.ChestDefinition) null;
    foreach (ChestRow row in this._rows)
    {
      if (row.ChestId == boughtChest.ChestId)
      {
        row.ResetGoldButton();
        def = row.CurrentChestDefintion;
        break;
      }
    }
    if (def == null)
    {
      foreach (Belvevik.Kotr.Model.Items.ChestDefinition definition in (this._mediator as Belvevik.Kotr.View.Chests.Mediators.ChestsMediator).GetStaleChestDefinitions())
      {
        if (definition.Id == boughtChest.ChestId)
        {
          def = definition;
          break;
        }
      }
    }
    Belvevik.Kotr.Events.ChestEvents.TriggerBoughtChest(boughtChest, def);
  }

  public void FailedToBuyChest()
  {
    Belvevik.Kotr.Events.ChestEvents.TriggerFailedToBuyChest();
  }

  public void AttemptBuy(int chestId)
  {
    if (this._mediator == null)
      return;
    (this._mediator as Belvevik.Kotr.View.Chests.Mediators.ChestsMediator).BuyChest(chestId);
  }

  public void Refresh()
  {
    if (this._mediator == null)
      return;
    (this._mediator as Belvevik.Kotr.View.Chests.Mediators.ChestsMediator).UpdateWithStaleChests();
  }

  /// <summary>
  /// The waiting group and the normal group are always set to opposite states.
  /// </summary>
  public bool Loading
  {
    get
    {
      return this._waitingGroup.activeSelf;
    }
    set
    {
      this._waitingGroup.SetActive(value);
      this._normalGroup.SetActive(!value);
    }
  }

  public void InitWidgetMediator()
  {
    if (this._mediator == null)
    {
      this._mediator = new Belvevik.Kotr.View.Chests.Mediators.ChestsMediator(this);
      // The 25-second update interval is set only when the mediator is first created.
      this.UpdateInterval = 25f;
    }
    this.Refresh();
  }

  public void DestroyWidgetMediator()
  {
    this.RemoveMediator();
  }

  public void ResetScroll()
  {
    // Skipped while loading. The position is reset both before and after the grid repositions so
    // the scroll matches the new layout.
    if (this.Loading)
      return;
    this._dragPanel.ResetPosition();
    this._holder.Reposition(true);
    this._dragPanel.ResetPosition();
    this._dragPanel.UpdateScrollbars(false);
  }

  public void UpdateChests(List<Belvevik.Kotr.Model.Items.ChestDefinition> defs)
  {
    this.Loading = false;
    if (defs == null || defs.Count == 0)
    {
      this._normalGroup.SetActive(false);
      this._noChests.SetActive(true);
    }
    else
    {
      this._normalGroup.gameObject.SetActive(true);
      this._noChests.SetActive(false);
    }
    // index walks defs and index1 walks the rows. A def that does not match SpecialMode decrements
    // index1, so the same row is tried with the next def. For example, with SpecialMode true and
    // defs [normal, special], row 0 skips the normal chest and takes the special one. Index 2 then
    // runs past the list, so rows 1 to 39 are hidden. Matches beyond 40 are ignored.
    int num1 = 0;
    if (defs != null)
    {
      int index = 0;
      for (int index1 = 0; index1 < ChestsList.MAX_CHESTS; ++index1)
      {
        if (index < defs.Count)
        {
          bool isSpecial = defs[index].IsSpecial;
          if (this.SpecialMode && isSpecial || !this.SpecialMode && !isSpecial)
          {
            this._rows[index1].gameObject.SetActive(true);
            this._rows[index1].Setup(defs[index], true, true);
            ++num1;
          }
          else
            --index1;
        }
        else
          this._rows[index1].gameObject.SetActive(false);
        ++index;
      }
    }
    // Zero filled rows show the no-chests panel even when defs was non-empty, for example when
    // every def is of the other kind.
    if (num1 == 0)
    {
      this._normalGroup.SetActive(false);
      this._noChests.SetActive(true);
    }
    else
    {
      this._normalGroup.gameObject.SetActive(true);
      this._noChests.SetActive(false);
    }
    this._holder.Reposition(true);
  }

  private void ChestSelected(GameObject go)
  {
    if (this.OnChestRowSelected == null)
      return;
    // The listener sits on the row's own GameObject, so the handler receives that row's ChestRow.
    this.OnChestRowSelected(go.GetComponent<ChestRow>());
  }

  public delegate void ChestRowSelectedDelegate(ChestRow row);
}
