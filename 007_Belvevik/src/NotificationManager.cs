/*
 * Links game events to a NodeCanvas behaviour tree through a blackboard and a NotificationQueue.
 * Awoken publishes the UI, transition and tutorial managers, seeds preferences for optional
 * notifications, creates the queue and subscribes to static district and military events. Each of
 * those events pushes a notification built on the client. The tree then drives processing:
 * QueryNotification publishes the queue front, PopNotification removes it once it is still the
 * front, MoveToNextNotification rotates the queue and ClearNotification blanks the keys. OnDestroy
 * clears the published managers and unsubscribes the static events.
 */
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.Lumberjack;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using System;
using UnityEngine;
using System.Collections.Generic;

public class NotificationManager : MediatedUi {
    [SerializeField]
    private BehaviourTreeOwner _btOwner;

    [SerializeField]
    private Blackboard _bb;

    /// <summary>
    /// Ids that are enabled regardless of preferences; no preference is stored for them.
    /// </summary>
    [SerializeField]
    private List<string> _requiredNotificationIds;
    /// <summary>
    /// User-toggleable ids; each gets a preference defaulting to 1 during Awoken.
    /// </summary>
    [SerializeField]
    private List<string> _optionalNotificationIds;

    private IUIStateManager _stateManager;
    private TransitionManager _transitionManager;
    private TutorialManager _tutorialManager;

    private NotificationQueue _queue;

    protected override void Awoken() {
        base.Awoken();

        _stateManager = ClientSingleton.Instance.UIStateManager;
        _transitionManager = ClientSingleton.Instance.TransitionManager;
        _tutorialManager = ClientSingleton.Instance.TutorialManager;

        _bb.SetValue("UIStateManager", _stateManager);
        _bb.SetValue("TransitionManager", _transitionManager);
        _bb.SetValue("TutorialManager", _tutorialManager);

        SetupNotificationPrefs();
        
        // Created before the event subscriptions below, since every handler pushes onto it.
        _queue = new NotificationQueue();

        #region --- Event Handlers ---

        // These events are static, so the matching removals in OnDestroy are needed or they would
        // keep calling a destroyed manager.
        DistrictEvents.OnUpgradeCollected += HandleOnUpgradeCollected;
        MilitaryEvents.OnTroopsSpawned += HandleOnMilitarySpawnCompleteDelegate;
        MilitaryEvents.OnUnitEquipmentResearched += HandleOnMilitaryResearchCompleteDelegate;
        MilitaryEvents.OnCommanderEquipmentResearched += HandleOnCraftingResearchCompleteDelegate;

        #endregion
    }

    protected override void OnDestroy() {
        // Clears the manager references this object put on the blackboard.
        _bb.SetValue("UIStateManager", (IUIStateManager) null);
        _bb.SetValue("TransitionManager", null);
        _bb.SetValue("TutorialManager", null);

        #region --- Unsubscribe From Event Handlers ---

        DistrictEvents.OnUpgradeCollected -= HandleOnUpgradeCollected;
        MilitaryEvents.OnTroopsSpawned -= HandleOnMilitarySpawnCompleteDelegate;
        MilitaryEvents.OnUnitEquipmentResearched -= HandleOnMilitaryResearchCompleteDelegate;
        MilitaryEvents.OnCommanderEquipmentResearched -= HandleOnCraftingResearchCompleteDelegate;

        #endregion
    
        base.OnDestroy();
    }
    void Start(){
        _bb.SetValue("LoginReportData", SettlementService.GetLoginReport());
    }
    #region --- Event Handlers ---
    /// <summary>
    /// Every handler builds a Notification with a fixed id, its data dictionary and the current UTC
    /// time, then pushes it with true.
    /// </summary>
    private void HandleOnCraftingResearchCompleteDelegate(int equipmentId) {
        Dictionary<string, string> data = new Dictionary<string, string>(1);
        data.Add(Notification.ATT_KEY_ITEM_ID, equipmentId.ToString());
            
        Notification notify = new Notification("item_researched", string.Empty, data, DateTime.UtcNow, string.Empty);
        _queue.Push(notify, true);
    }

    private void HandleOnMilitaryResearchCompleteDelegate(int equipmentId) {
        Dictionary<string, string> data = new Dictionary<string, string>(1);
        data.Add(Notification.ATT_KEY_EQUIP_ID, equipmentId.ToString());
        
        Notification notify = new Notification("equipment_researched", string.Empty, data, DateTime.UtcNow, string.Empty);
        _queue.Push(notify, true);
    }

    private void HandleOnMilitarySpawnCompleteDelegate(int unitId, int count) {
        Dictionary<string, string> data = new Dictionary<string, string>(2);
        data.Add(Notification.ATT_KEY_SPAWNED, count.ToString());
        data.Add(Notification.ATT_KEY_UNIT_ID, unitId.ToString());
        
        Notification notify = new Notification("military_spawn", string.Empty, data, DateTime.UtcNow, string.Empty);
        _queue.Push(notify, true);
    }

    private void HandleOnUpgradeCollected(string districtId, string upgradeId) {
        Dictionary<string, string> data = new Dictionary<string, string>(2);
        data.Add(Notification.ATT_KEY_DISTRICT_ID, districtId);
        data.Add(Notification.ATT_KEY_UPGRADE_ID, upgradeId.ToString());
        
        Notification notify = new Notification("upgrade_complete", string.Empty, data, DateTime.UtcNow, string.Empty);
        _queue.Push(notify, true);
    }

    #endregion
    public void ProcessServerNotificationQueue() {
        _queue.ProcessServerNotifications();
    }

    /// <summary>
    /// An empty queue publishes an empty id and a null notification. NotificationHandled is reset
    /// to false on every query.
    /// </summary>
    public void QueryNotification() {
        Notification notification = _queue.Peek();

        _bb.SetValue("NotificationId", (notification == null ? string.Empty : notification.Id));
        _bb.SetValue("Notification", notification);
        _bb.SetValue("NotificationHandled", false);
    }

    /// <summary>
    /// Rotates the front item to the back, so the next Peek sees what was second.
    /// </summary>
    public void MoveToNextNotification() {
        Notification notify = _queue.Peek();

        _queue.MoveFrontToBack();
        notify = _queue.Peek();
    }

    /// <summary>
    /// Touches only blackboard keys; the queue is left unchanged.
    /// </summary>
    public void ClearNotification() {
        Logger.LogUi(LogLevel.INFO, "ClearNotification " + _bb.GetValue<string>("NotificationId"));
        _bb.SetValue("NotificationId", string.Empty);
        _bb.SetValue("Notification", null);
    }

    /// <summary>
    /// Pops only when the blackboard's notification is the same instance as the queue front;
    /// otherwise it logs an error and changes nothing. If Peek returns null, it still clears and
    /// calls Pop. Nothing happens when the blackboard holds no notification.
    /// </summary>
    public void PopNotification() {
        Notification notification = _bb.GetValue<Notification>("Notification");
        if(notification != null) {
            Notification popNotification = _queue.Peek();
            if(popNotification != null && !ReferenceEquals(notification, popNotification)) {
                Logger.LogUi(LogLevel.ERROR, String.Format("<b>NotificationManager ERROR:</b> Attempting to Pop notification {0} when {1} is the one registered with the Manager", popNotification.Id, notification.Id));
                return;
            }

            ClearNotification();
            Logger.LogUi(LogLevel.INFO, String.Format("Popping <b>{0}</b> notification now", notification.Id));
            _queue.Pop();

            // Tells the tree that the queried notification was consumed.
            _bb.SetValue("NotificationHandled", true);
        }
    }

    public bool IsNotificationKnown(string notificationId) {
        return _requiredNotificationIds.Contains(notificationId) || _optionalNotificationIds.Contains(notificationId);
    }

    public int GetGameNewsPreferenceState() {
        return UserPrefs.GetInt("GameNewsScreen", true);
    }

    public int GetLoginReportPreferenceState() {
        return UserPrefs.GetInt("LoginDefenseReportScreen", true);
    }

    /// <summary>
    /// Null or empty ids are disabled and required ids are enabled. Any other id is enabled only if
    /// a stored preference equals 1, so unknown ids with no preference are disabled.
    /// </summary>
    public bool IsNotificationEnabled(string notificationId) {
        if(string.IsNullOrEmpty(notificationId))
            return false;

        if(_requiredNotificationIds.Contains(notificationId))
            return true;

        
        if(!UserPrefs.HasKey(notificationId, true))
            return false;
        
        return (UserPrefs.GetInt(notificationId, true) == 1);
    }

    /// <summary>
    /// Set up Notification Preferences
    /// </summary>
    private void SetupNotificationPrefs() {
        foreach (var notifyId in _optionalNotificationIds) {
            AddNotificationPrefIfNotExists(notifyId);
        }
    }

    /// <summary>
    /// Add notification to prefs if does not exist.
    /// </summary>
    /// <param name="notificationId">The notification id to add.</param>
    private void AddNotificationPrefIfNotExists(string notificationId) {
        // Existing preferences are kept and only missing ones default to enabled. Exceptions from
        // UserPrefs are swallowed, so one failing id does not stop setup of the rest.
        if (string.IsNullOrEmpty(notificationId))
            return;

        try {

            if (!UserPrefs.HasKey(notificationId, true))
                UserPrefs.SetInt(notificationId, 1, true);
        
        } catch (Exception) {}   
    }
}
