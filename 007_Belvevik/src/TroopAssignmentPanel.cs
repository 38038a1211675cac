/*
 * Shows the troop pool grid and a troop population value with a progress bar. It uses a mediator
 * that is created lazily and dropped again by DestroyWidgetMediator. A disband click from the grid
 * opens a disband popup for that unit id through the UI state manager. Both failure callbacks
 * route to ResetUI.
 */
using System;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Model;
using Logger = Belvevik.Lumberjack.Logger;

public class TroopAssignmentPanel : MediatedUi, IMediatedWidget {
   [SerializeField]
   private TroopInfoGrid _troopGrid;
   [SerializeField]
   private UILabel _troopPopulationValueLabel;
   [SerializeField]
   private SimpleProgressBar _troopPopulationProgress;


   private IUIStateManager _stateManager;
   private TroopAssignmentPanelMediator _troopAssignmentPanelMediator;

   protected override void Awoken() {
      _stateManager = ClientSingleton.Instance.UIStateManager;

      _troopGrid.SubscribeDisbandButtonClicked(DisbandTroopClicked);
   }

   public void InitWidgetMediator() {

      // The mediator is created only once. Later calls keep the existing one until
      // DestroyWidgetMediator clears it.
      if (_mediator == null) {
         _troopAssignmentPanelMediator = new TroopAssignmentPanelMediator(this);
         _mediator = _troopAssignmentPanelMediator;
      }
   }

   public void DestroyWidgetMediator() {
      _troopAssignmentPanelMediator = null;
      RemoveMediator();
   }

   public void DisbandTroopClicked(int unitId) {
      var go = _stateManager.InstantiateUI("DisbandTroopPopup", unitId);
      _stateManager.ShowUI(go);
   }

   public void DispandFailed() {
      ResetUI();
   }

   public void SpawnUnitsFailed() {
      ResetUI();
   }

   public void ResetUI() {
      
   }

   public void UpdateTroopNumbers(List<UnitInfo> troopPool, Dictionary<int, int> assignedTroops, int maxTroopPopulation) {
      _troopGrid.SetTroopData(troopPool, assignedTroops);

      // Population counts the pooled units plus every assigned count. For example, pool counts 100
      // and 200 plus an assigned 50 give 350. With a maximum of 300, the bar is capped at 1 while
      // the label still shows 350 of 300.
      int currentPopulation = 0;
      foreach (var unit in troopPool) {
         currentPopulation += unit.Count;
      }   
      foreach (var assignedUnit in assignedTroops.Values) {
         currentPopulation += assignedUnit;
      }
      _troopPopulationValueLabel.text = string.Format(L10NUtils.Localize("troop_population_value"), L10NUtils.LocalizeNumber(currentPopulation), L10NUtils.LocalizeNumber(maxTroopPopulation));
      _troopPopulationProgress.Progress = Mathf.Min(1f, (float)currentPopulation / (float)maxTroopPopulation);
   }
}
