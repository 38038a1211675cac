/*
 * Tracks the player's battles from models the server pushes. Listeners cache the kingdom, pending
 * battles, battle results and PvP config, and the query methods read those cached copies, so each
 * needs its model to have arrived first. When pending battles arrive while the game is running, a
 * sync is scheduled just after each engagement and each returning commander's arrival. Battle
 * results become reports once kingdom info for each side has been resolved; reports are kept
 * newest first and each new one is passed to a callback. The request methods post JSON to
 * game-server endpoints, and their callbacks only react to success or failure, reading no response
 * data.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Battles;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Utility;
using Belvevik.Server.Api;
using Belvevik.Server.Core;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Network;

namespace Belvevik.Kotr.Service {
  public class BattleService : GSService {
    /// <summary>
    /// Sorts reports newest first: multiplying CompareTo by -1 reverses the ascending order of
    /// BattleTime.
    /// </summary>
    public class ReportComparer : IComparer<BattleReport> {
      public int Compare(BattleReport x, BattleReport y) {
        return x.BattleTime.CompareTo(y.BattleTime) * -1;
      }
    }

    /// <summary>
    /// Kept sorted newest first. GetBattleReports hands out this same list, so callers see later
    /// additions and re-sorts.
    /// </summary>
    private List<BattleReport> Reports { get; set; }
    private Kingdom Kingdom { get; set; }
    private PendingBattles Battles { get; set; }
    private BattleResults BattleResults { get; set; }
    private SettlementService SettlementService { get; set; }
    private PvpConfig PvpConfig { get; set; }

    /// <summary>
    /// Each listener replaces its cached model on every push. Until the first push the matching
    /// property is null, and methods that dereference it cannot run.
    /// </summary>
    public BattleService(ServerContext context) : base(context) {
      Reports = new List<BattleReport>();
      Models.RegisterModelListener<StaticModel>(HandleStaticUpdate);
      Models.RegisterModelListener<Kingdom>(HandleKingdomUpdate);
      Models.RegisterModelListener<PendingBattles>(HandleBattlesUpdate);
      Models.RegisterModelListener<BattleResults>(HandleResultsUpdate);
    }

    private void HandleKingdomUpdate(GSModel model) {
      Kingdom = model as Kingdom;
    }

    private void HandleBattlesUpdate(GSModel model) {
      Battles = model as PendingBattles;
      // Added to every scheduled time so each sync lands two seconds after the event rather than
      // exactly at it.
      TimeSpan OneSecond = TimeSpan.FromSeconds(2);

      // Syncs are queued only in the RUNNING state; in any other state the battles are cached but
      // nothing is scheduled.
      if (Services.GetService<GameService>().State == GameState.GameStates.RUNNING) {
        GameService gameService = Services.GetService<GameService>();

        foreach (Battle battle in Battles.Battles) {
          gameService.ScheduleSync(battle.LocalEngagementTime + OneSecond);
        }

        CommanderService commanderService = Services.GetService<CommanderService>();
        List<CommanderData> _troop;
        // Commanders heading home get a sync at their arrival time; a null roster is skipped.
        _troop = commanderService.GetRosteredCommandersByState(CommanderState.RETURNING);
        if (_troop != null) {
          foreach (CommanderData commander in _troop) {
            gameService.ScheduleSync(commander.Commander.ArriveTimeLocal + OneSecond);
          }
        }
      }
    }

    private void HandleResultsUpdate(GSModel model) {
      BattleResults = model as BattleResults;
      IInfoService<KingdomInfo> kingdomInfoService = Services.GetService<KingdomInfoService>();

      // For a PvP result two lookups run, and the report is added by whichever answers second, as the
      // report copies both names when it is made.
      for (int i = 0; i < BattleResults.Results.Count; i++) {
        BattleResult battleResult = BattleResults.Results[i];

        kingdomInfoService.Request(battleResult.AttackerResult.UserId, delegate(string userId, KingdomInfo kingdomInfo) {
          battleResult.AttackerResult.Update(kingdomInfo, kingdomInfo.Name, string.Empty, kingdomInfo.Sigil);
          if (battleResult.IsPve || battleResult.DefenderResult.Info != null)
            AddBattleReport(battleResult);
        }, false);

        if (!battleResult.IsPve) {
          kingdomInfoService.Request(battleResult.DefenderResult.UserId, delegate(string userId, KingdomInfo kingdomInfo) {
            battleResult.DefenderResult.Update(kingdomInfo, kingdomInfo.Name, string.Empty, kingdomInfo.Sigil);
            if (battleResult.AttackerResult.Info != null)
              AddBattleReport(battleResult);
          }, false);
        }
      }
    }

    /// <summary>
    /// Duplicates are found by the list's Contains, so BattleReport's equality decides them. Only a
    /// report that is not already present reaches the callback, but the list is re-sorted on every
    /// call.
    /// </summary>
    private void AddBattleReport(BattleResult battleResult) {
      BattleReport report = new BattleReport(battleResult);

      if (!Reports.Contains(report)) {
        Reports.Add(report);

        if (_onNewBattleReportAdded != null) {
          _onNewBattleReportAdded(report);
        }
      }

      Reports.Sort(new ReportComparer());
    }

    private void HandleStaticUpdate(GSModel model) {
      PvpConfig = ((StaticModel)model).Config.PvpConfig;
      SettlementService = Services.GetService<SettlementService>();
    }

    /// <summary>
    /// Called once for each report that AddBattleReport adds; when it is null, reports are still
    /// stored but no one is told.
    /// </summary>
    private OnNewBattleReportAdded _onNewBattleReportAdded;

    /// <summary>
    /// The body holds districts (an array of target ids), commander_id, target_user_id and path.
    /// For a path through (3,4) and (5,6), path is {"points":[{"x":3,"y":4},{"x":5,"y":6}]}.
    /// Success raises the battle-created event and calls OnSuccess(1); failure logs and passes the
    /// error stored under the request's Uid.
    /// </summary>
    public void AttackDistricts(string targetKingdomId, List<string> targets, int withCommanderId, TravelPath path, CallbackContainer<int> callback = null) {
      PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.BATTLE_CREATE);

      JsonNode pJson = new JsonNode(JsonNode.Type.OBJECT);
      JsonNode arrPoints = new JsonNode(JsonNode.Type.ARRAY);
      pJson.AddField("points", arrPoints);

      foreach (MapPoint point in path.Points) {
        JsonNode cur = new JsonNode(JsonNode.Type.OBJECT);
        cur.AddField("x", point.X);
        cur.AddField("y", point.Y);
        arrPoints.Add(cur);
      }

      JsonNode node = Dispatcher.GetDefaultRequestRoot();

      JsonNode arr = JsonNode.arr;
      foreach (string targetId in targets) {
        JsonNode temp = new JsonNode();
        temp.str = targetId;
        arr.Add(temp);
      }

      node.AddField("districts", arr);
      node.AddField("commander_id", withCommanderId);
      node.AddField("target_user_id", targetKingdomId);
      node.AddField("path", pJson);
      request.Body = node.print();

      Dispatcher.DispatchRequest(request, (requestSuccessful) => {
        if (requestSuccessful) {
          BattleEvents.TriggerBattleCreated();
          if (callback != null) {
            callback.OnSuccess(1);
          }
        }
        else {
          LogUtils.LogWarning("Battle Service: Request to create battle against {0} with commander {1} failed.", targetKingdomId, withCommanderId);
          if (callback != null) {
            callback.OnError(Errors.FetchError(request.Uid));
          }
        }
      });
    }

    /// <summary>
    /// direction is sent verbatim as the "type" field; a failed request is only logged.
    /// </summary>
    public void RequestPendingBattles(string direction) {
      PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.BATTLE_GET_BATTLES);

      JsonNode node = new JsonNode(JsonNode.Type.OBJECT);
      node.AddField("type", direction);
      request.Body = node.print();

      Dispatcher.DispatchRequest(request, (requestSuccessful) => {
        if (!requestSuccessful) {
          LogUtils.LogWarning("Battle Service: Request to fetch pending battles failed.");
        }
      });
    }

    /// <summary>
    /// Linear search by Id; returns null when no cached report matches.
    /// </summary>
    public BattleReport GetBattleReport(string id) {
      foreach (BattleReport element in Reports) {
        if (element.Id.Equals(id)) {
          return element;
        }
      }

      return null;
    }

    /// <summary>
    /// Both indexes are sent unchanged; only failure is handled here.
    /// </summary>
    public void LoadBattleReports(int startIndex, int endIndex) {
      PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.BATTLE_FETCH_RESULTS);

      JsonNode node = new JsonNode(JsonNode.Type.OBJECT);
      node.AddField("start_index", startIndex);
      node.AddField("end_index", endIndex);
      request.Body = node.print();

      Dispatcher.DispatchRequest(request, (requestSuccessful) => {
        if (!requestSuccessful) {
          LogUtils.LogWarning("Battle Service: Request to fetch battle results from {0} to {1} failed.", startIndex, endIndex);
        }
      });
    }

    public List<BattleReport> GetBattleReports() {
      return Reports;
    }

    /// <summary>
    /// Incoming means every pending battle whose attacker is not this kingdom. Battles whose
    /// TimeUntilAttack has reached zero are dropped unless waitForSync is true. Each match is
    /// wrapped with the kingdom's location.
    /// </summary>
    public List<BattleImpl> GetAllIncomingAttacks(bool waitForSync = false) {
      List<BattleImpl> attacks = new List<BattleImpl>();

      foreach (Battle battle in Battles.Battles) {
        if (battle.AttackerUserId != Kingdom.UserId) {
          if (waitForSync || battle.TimeUntilAttack > 0) {
            attacks.Add(new BattleImpl(battle, Kingdom.Location));
          }
        }
      }

      return attacks;
    }

    /// <summary>
    /// Uses the default call, so already-due attacks are excluded, then keeps only those that are
    /// both detected and travelling.
    /// </summary>
    public List<BattleImpl> GetDetectedIncomingAttacks() {
      List<BattleImpl> detected = new List<BattleImpl>();
      List<BattleImpl> attacks = GetAllIncomingAttacks();

      foreach (BattleImpl battle in attacks) {
        if (battle.IsDetected() && battle.IsTravelling()) {
          detected.Add(battle);
        }
      }

      return detected;
    }

    /// <summary>
    /// The complement among travelling attacks: keeps those not yet detected.
    /// </summary>
    public List<BattleImpl> GetUnDetectedIncomingAttacks() {
      List<BattleImpl> unDetected = new List<BattleImpl>();
      List<BattleImpl> attacks = GetAllIncomingAttacks();

      foreach (BattleImpl battle in attacks) {
        if (!battle.IsDetected() && battle.IsTravelling()) {
          unDetected.Add(battle);
        }
      }

      return unDetected;
    }

    /// <summary>
    /// With LevelBand 5 and LevelBandCap 30: levels 12 and 18 differ by 6, so the result is false;
    /// levels 32 and 40 are both at or above the cap, so the result is true whatever the gap.
    /// </summary>
    public bool TargetInLevelBand(int targetLevel) {
      int kingdomLevel = SettlementService.GetLevel();

      if (kingdomLevel >= PvpConfig.LevelBandCap && targetLevel >= PvpConfig.LevelBandCap) {
        return true;
      }

      return Math.Abs(targetLevel - kingdomLevel) <= PvpConfig.LevelBand;
    }

    /// <summary>
    /// Needs both sides at MinPvpLevel or above and the target inside the level band.
    /// </summary>
    public bool PvpValidatorForMap(int targetLevel) {
      int kingdomLevel = SettlementService.GetLevel();
      return kingdomLevel >= PvpConfig.MinPvpLevel && targetLevel >= PvpConfig.MinPvpLevel && TargetInLevelBand(targetLevel);
    }

    /// <summary>
    /// Checks only the minimum level on each side; unlike PvpValidatorForMap, it ignores the level
    /// band.
    /// </summary>
    public bool IsPvpAgainstTargetAllowed(int targetLevel) {
      int kingdomLevel = SettlementService.GetLevel();

      if (kingdomLevel < PvpConfig.MinPvpLevel) {
        return false;
      }

      if (targetLevel < PvpConfig.MinPvpLevel) {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Elo-style update with K = 20; note that the loser's rating is the first argument. Equal
    /// ratings of 1000 give expected scores of 0.5, so the winner gains 10 and the loser loses 10.
    /// A 1200 winner against a 1000 loser has an expected score of about 0.76, giving about +4.8
    /// and -4.8.
    /// </summary>
    public BattleRatingsTuple GetBattleRating (float loser_rating, float winner_rating) {
      float k_value = 20f;
      float expo = 1;

      float winner_calcd = CalcEstimatedRating(winner_rating, loser_rating);
      float winner_rating_change = k_value * (expo - winner_calcd);

      float loser_calcd = CalcEstimatedRating(loser_rating, winner_rating);
      float loser_rating_change = k_value * (0 - loser_calcd);

      BattleRatingsTuple final;
      final.Winner = winner_rating_change;
      final.Loser = loser_rating_change;
      return final;
    }

    /// <summary>
    /// Expected score of prev_rating against other_prev_rating: 1 / (1 + 10^((other - prev) /
    /// 400)). Swapping the arguments gives the complement, so the two calls above add up to 1.
    /// </summary>
    float CalcEstimatedRating(float prev_rating, float other_prev_rating) {
      return 1.0f / (1.0f + ((float)Math.Pow(10, ((other_prev_rating - prev_rating) / 400.0f))));
    }

  }
}
