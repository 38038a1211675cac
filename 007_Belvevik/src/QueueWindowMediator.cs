using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.View.Shared.UI.Queues;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using System;
using System.Collections.Generic;

/// <summary>
/// Mediator for packaging queue data to the QueueWindow
/// </summary>
public class QueueWindowMediator : BaseMediator
{
    #region Private Members

    /// <summary>
    /// Slot counts are cached here so the window's layout code can ask for them without reading the
    /// queue data again.
    /// </summary>
    private QueueWindow _ui;
    private QueueData _queueData;
    private int _builderSlots = 1;
    private int _recruiterSlots = 1;
    private int _researcherSlots = 1;

    #endregion

    #region Public Properties

    #endregion

    #region Constructors

    /// <summary>
    /// The queue data must be fetched before the slot counts are copied, because the counts are
    /// read from it.
    /// </summary>
    public QueueWindowMediator(QueueWindow ui)
    {
        _ui = ui;

        _queueData = SettlementService.GetQueueData();

        // Events are registered before the slot counts are copied, so a server event could call
        // RestructureUI before the constructor finishes.
        RegisterEvents();

        _builderSlots = _queueData.NumBuilders;
        _recruiterSlots = _queueData.NumRecruiters;
        _researcherSlots = _queueData.NumResearchers;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Registers for events from the server  
    /// </summary>
    public override void RegisterEvents()
    {
        base.RegisterEvents();

        // Every subscription here needs a matching removal in OnDestroy. Otherwise the static
        // events keep this mediator alive after its window is gone.
        GameEvents.OnSyncComplete += RestructureUI;
        TaskEvents.OnTaskStarted += UpdateNow;
        TaskEvents.OnTaskCollected += UpdateNow;
        TaskEvents.OnSlotUnlocked += RestructureUI;
        TaskEvents.OnQueueUpdated += OnQueueUpdated;

        DistrictEvents.OnUpgradeCollected += UpgradeCollected;
    }

    /// <summary>
    /// When the district upgrade completes, restructure the queue
    /// </summary>
    /// <param name="districtID"></param>
    /// <param name="upgradeID"></param>
    private void UpgradeCollected(string districtID, string upgradeID)
    {
        RestructureUI();
    }

    /// <summary>
    /// When the district upgrade starts, restructure the queue
    /// </summary>
    /// <param name="districtID"></param>
    /// <param name="upgradeID"></param>
    private void UpgradeStarted(string districtID, int upgradeID)
    {
        RestructureUI();
    }

    /// <summary>
    /// This removes exactly the handlers added in RegisterEvents, then lets the base class finish
    /// its own cleanup.
    /// </summary>
    public override void OnDestroy()
    {
        GameEvents.OnSyncComplete -= RestructureUI;
        TaskEvents.OnTaskStarted -= UpdateNow;
        TaskEvents.OnTaskCollected -= UpdateNow;
        TaskEvents.OnSlotUnlocked -= RestructureUI;
        TaskEvents.OnQueueUpdated -= OnQueueUpdated;

        DistrictEvents.OnUpgradeCollected -= UpgradeCollected;

        base.OnDestroy();
    }

    /// <summary>
    /// Restructures the UI based on the queue slots
    /// </summary>
    public void RestructureUI()
    {
        // The queue data is fetched again before the counts are copied, so a newly unlocked slot
        // shows up in the layout that SlotAdded builds.
        ModelUpdated();

        _builderSlots = _queueData.NumBuilders;
        _recruiterSlots = _queueData.NumRecruiters;
        _researcherSlots = _queueData.NumResearchers;

        _ui.SlotAdded();
    }

    /// <summary>
    /// Updates the queue information immediately, in case the window is opened shortly after the update
    /// </summary>
    /// <param name="type"></param>
    private void UpdateNow(QueueData.QueueType type)
    {
        // The rows are rebuilt and refilled first, so the clear step below works on rows that
        // already show current data.
        RestructureUI();
        PeriodicUpdate();

        List<BuildSlotRowData>[] data = new List<BuildSlotRowData>[3];

        // This only uses each list's Count. It comes from NumBuilders, NumRecruiters and
        // NumResearchers, not from how many jobs are queued.
        data[0] = BuildQueue(_queueData.BuilderQueue, _queueData.NumBuilders, "TRINITY_{0}_{1}", BuildColumnType.BUILD);
        data[1] = BuildQueue(_queueData.RecruiterQueue, _queueData.NumRecruiters, "unit_TRINITY_UNIT_short_{0}", BuildColumnType.RECRUIT);
        data[2] = BuildQueue(_queueData.ResearcherQueue, _queueData.NumResearchers, "eq_{0}_title", BuildColumnType.RESEARCH);

        // Index i follows the BuildType order BUILD, RECRUIT, RESEARCH, which is the order the
        // window creates its rows in.
        for (int i = 0; i < data.Length; i++)
        {
            for (int j = 0; j < data[i].Count; j++)
            {
                _ui.ClearButtonsOnComplete(i, j);
            }
        }
    }

    /// <summary>
    /// The server's pushed copy replaces the local one. It is used from the next periodic update
    /// onward.
    /// </summary>
    private void OnQueueUpdated(QueueData data)
    {
        _queueData = data;
    }

    protected override void ModelUpdated()
    {
        _queueData = SettlementService.GetQueueData();
    }

    /// <summary>
    /// Fills the slot rows data with current task info
    /// </summary>
    public override void PeriodicUpdate()
    {
        List<BuildSlotRowData>[] data = new List<BuildSlotRowData>[3];

        data[0] = BuildQueue(_queueData.BuilderQueue, _queueData.NumBuilders, "TRINITY_{0}_{1}", BuildColumnType.BUILD);
        data[1] = BuildQueue(_queueData.RecruiterQueue, _queueData.NumRecruiters, "unit_TRINITY_UNIT_short_{0}", BuildColumnType.RECRUIT);
        // A null key is fine for research, because BuildQueue picks the key from each item's
        // ItemType.
        data[2] = BuildQueue(_queueData.ResearcherQueue, _queueData.NumResearchers, null, BuildColumnType.RESEARCH);

        _builderSlots = _queueData.NumBuilders;
        _recruiterSlots = _queueData.NumRecruiters;
        _researcherSlots = _queueData.NumResearchers;

        // The window finds each row by type index times three plus slot index. A slot count above
        // three would reach rows from the next type or go past the end of the list.
        for (int i = 0; i < data.Length; i++)
        {
            for (int j = 0; j < data[i].Count; j++)
            {
                _ui.SetSlotData(i, j, data[i][j]);
            }
        }
    }

    /// <summary>
    /// An unknown type reports zero slots, so the window shows no active rows for it.
    /// </summary>
    public int GetSlotsOfType(QueueWindow.BuildType type)
    {
        switch (type)
        {
            case QueueWindow.BuildType.BUILD:
                return _builderSlots;

            case QueueWindow.BuildType.RECRUIT:
                return _recruiterSlots;

            case QueueWindow.BuildType.RESEARCH:
                return _researcherSlots;

            default:
                return 0;
        }
    }

    /// <summary>
    /// Packages the data for 3 queue types
    /// </summary>
    /// <param name="items"></param>
    /// <param name="max"></param>
    /// <param name="textKey"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    private List<BuildSlotRowData> BuildQueue(List<QueueItem> items, int max, string textKey, BuildColumnType type)
    {
        List<BuildSlotRowData> rowData = new List<BuildSlotRowData>();
        // One row is made per slot, up to max. Slots with no queued item become IDLE rows, and
        // items past max are left out.
        for (int i = 0; i < max; i++)
        {
            BuildSlotRowData data = new BuildSlotRowData();

            if (i < items.Count)
            {
                QueueItem item = items[i];

                data.type = type;

                // For research rows the key depends on the item. Type 1 uses a title key, and any
                // other value uses a crafting key with the item id padded to four digits (id 7
                // becomes "0007").
                if (type == BuildColumnType.RESEARCH)
                {
                    if (item.ItemType == 1)
                    {
                        textKey = "eq_{0}_title";
                    }
                    else
                    {
                        textKey = "crafting_item_name_{0:D4}";
                    }
                }

                // When a string identifier is present, the district id and that identifier fill
                // the two placeholders in the key, for example "TRINITY_{0}_{1}".
                if (item.StringIdentifier != null)
                {
                    data.title = L10NUtils.Localize(string.Format(textKey, item.DistrictId, item.StringIdentifier));
                }
                else
                {
                    data.title = L10NUtils.Localize(string.Format(textKey, item.ItemId));

                    // A count is only added for more than one item, as in "Swordsman (5)".
                    if (item.ItemCount > 1)
                    {
                        data.title += string.Format(" ({0})", item.ItemCount);
                    }
                }

                data.progress = item.Progress;
                data.timeRemainingMillis = item.TimeRemaining;

                // A remaining time of zero or less means the job is done and waiting to be
                // collected. Any other value counts as still running.
                if (data.timeRemainingMillis <= 0)
                {
                    data.state = SlotRowState.TO_COLLECT;
                }
                else
                {
                    data.state = SlotRowState.IN_PROGRESS;
                }

                data.speedupCost = item.GoldCompletionCost;
                data.id = item.TaskId;
            }
            else
            {
                data.state = SlotRowState.IDLE;
            }

            rowData.Add(data);
        }

        return rowData;
    }

    /// <summary>
    /// Determines whether a given queue type has open slots for a new queue 
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool CanAddSlot(QueueWindow.BuildType type)
    {
        switch (type)
        {
            case QueueWindow.BuildType.BUILD:
                return _queueData.CanAddBuilders;

            case QueueWindow.BuildType.RECRUIT:
                return _queueData.CanAddRecruiters;

            case QueueWindow.BuildType.RESEARCH:
                return _queueData.CanAddResearchers;

            default:
                return false;
        }
    }

    /// <summary>
    /// Gets the gold cost of the next slot of a given type if available
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int GetSlotCost(QueueWindow.BuildType type)
    {
        switch (type)
        {
            case QueueWindow.BuildType.BUILD:
                return _queueData.GetNextBuilderCost();

            case QueueWindow.BuildType.RECRUIT:
                return _queueData.GetNextRecruiterCost();

            case QueueWindow.BuildType.RESEARCH:
                return _queueData.GetNextResearcherCost();
            default:
                return 0;
        }
    }

    /// <summary>
    /// Sends server request to add slot to a queue
    /// </summary>
    /// <param name="type"></param>
    public void AddQueueRow(QueueWindow.BuildType type)
    {
        // An unknown type sends no request.
        switch (type)
        {
            case QueueWindow.BuildType.BUILD:
                SettlementService.UnlockQueueSlot(QueueData.QueueType.BUILDER);
                break;

            case QueueWindow.BuildType.RECRUIT:
                SettlementService.UnlockQueueSlot(QueueData.QueueType.RECRUITER);
                break;

            case QueueWindow.BuildType.RESEARCH:
                SettlementService.UnlockQueueSlot(QueueData.QueueType.RESEARCHER);
                break;
        }
    }

    /// <summary>
    /// Speeds up a given task 
    /// </summary>
    /// <param name="taskId"></param>
    /// <param name="currentSpeedupCost"></param>
    /// <param name="type"></param>
    public void SpeedupButtonClicked(int taskId, int currentSpeedupCost, QueueWindow.BuildType type)
    {
        // The gold check uses the cost shown on the row when it was last refreshed. If the player
        // can't afford it, an alert is shown and no request is sent.
        if (SettlementService.GetCurrentResources().PremiumCurrency >= currentSpeedupCost)
        {
            SettlementService.SpeedupQueueItem(GetQueueType(type), taskId);
        }
        else
        {
            string title = L10NUtils.Localize("get_gold_title");
            string body = L10NUtils.Localize("get_gold_body");

            Utilities.ShowAlert(Alert.AlertType.confirmOnly, title, body);
        }
    }

    /// <summary>
    /// Converts from QueueWindow BuildType to QueueData QueueType 
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentException"></exception>
    private QueueData.QueueType GetQueueType(QueueWindow.BuildType type)
    {
        // An unknown type throws an exception here, unlike the other switches, which fall back to
        // 0 or false.
        switch (type)
        {
            case QueueWindow.BuildType.BUILD:
                return QueueData.QueueType.BUILDER;

            case QueueWindow.BuildType.RECRUIT:
                return QueueData.QueueType.RECRUITER;

            case QueueWindow.BuildType.RESEARCH:
                return QueueData.QueueType.RESEARCHER;

            default:
                throw new ArgumentException("Unknown build type!");
        }
    }

    /// <summary>
    /// Collects a given task 
    /// </summary>
    /// <param name="id"></param>
    /// <param name="type"></param>
    public void CollectButtonClicked(int taskId, QueueWindow.BuildType type)
    {
        SettlementService.CollectTaskItem(GetQueueType(type), taskId);
    }
    #endregion
}
