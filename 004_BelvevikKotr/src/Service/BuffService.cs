/*
 * Works out the player's buff totals from buff groups the server assigns. The dynamic model lists
 * the user, alliance and commander groups by id, and the static model maps each group id to its
 * specs. Every dynamic update rebuilds the cached totals, counting only specs whose situation is
 * ALL. Alliance specs leave out groups the user also holds, and their running sum is capped at
 * BUFF_LIMIT; user specs are not capped. Commander lookups and battle situation lists feed the
 * public speed and gathering queries.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Buffs;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;
using Belvevik.Server.Core;

namespace Belvevik.Kotr.Service {
  public class BuffService : GSService {
    public const double BUFF_LIMIT = 0.5;

    private double _userHpBuff;
    private double _userAttBuff;
    private double _userSpeedBuff;
    private double _userHealBuff;

    private double UserHpBuff {
      set { _userHpBuff = value; }
    }
    private double UserAttBuff {
      set { _userAttBuff = value; }
    }
    private double UserSpeedBuff {
      set { _userSpeedBuff = value; }
    }
    private double UserHealBuff {
      set { _userHealBuff = value; }
    }

    public BuffService(ServerContext ctx) : base(ctx) {
      UserAttBuff = 0;
      UserHpBuff = 0;
      UserSpeedBuff = 0;
      UserHealBuff = 0;
      // The model stays null until the first dynamic buff update; until then the user and alliance
      // buff groups read as empty.
      BuffDynamicModels = null;
      Models.RegisterModelListener<BuffDynamicModels>(HandleDynamicBuffUpdate);
    }
    
    public BuffDynamicModels BuffDynamicModels { get; set; }
    public BuffStaticModels BuffStaticModels { get { return ServerConfig.StaticModel.BuffStaticModels; } }

    private void HandleDynamicBuffUpdate(GSModel model) {
      BuffDynamicModels = model as BuffDynamicModels;
      RecalcBuffs();
    }
    
    /// <summary>
    /// The list holds only ALL, and RawCalculateBuff accepts only ALL or listed situations, so only
    /// specs with situation ALL count here.
    /// </summary>
    private void RecalcBuffs() {
      List<BuffSituations> situations = new List<BuffSituations>();
      situations.Add(BuffSituations.ALL);

      List<BuffSpec> allianceBuffSpecs = GetAllianceBuffSpecs();
      List<BuffSpec> userBuffSpecs = GetUserBuffSpecs();

      UserHpBuff = CalculateBuff(situations, allianceBuffSpecs, userBuffSpecs, BuffValueTypes.INCREASE_HEALTH);
      UserAttBuff = CalculateBuff(situations, allianceBuffSpecs, userBuffSpecs, BuffValueTypes.INCREASE_ATTACK);
      UserSpeedBuff = CalculateBuff(situations, allianceBuffSpecs, userBuffSpecs, BuffValueTypes.INCREASE_SPEED);
      UserHealBuff = CalculateBuff(situations, allianceBuffSpecs, userBuffSpecs, BuffValueTypes.INCREASE_SPEED);
    }
    
    /// <summary>
    /// The groups are copied first so the removals below do not change the model's own list. Each
    /// user group removes at most one alliance group with the same id, and the break right after
    /// Remove stops the inner enumeration before it moves on over the changed list.
    /// </summary>
    private List<BuffSpec> GetAllianceBuffSpecs() {
      List<BuffGroup> allianceBuffGroups = new List<BuffGroup>(GetAllianceBuffGroups());
      List<BuffGroup> userBuffGroups  = GetUserBuffGroups();
      
      foreach(BuffGroup userBuffGroup in userBuffGroups) {
        foreach(BuffGroup alianceBuffGroup in allianceBuffGroups) {

          if(userBuffGroup.Id == alianceBuffGroup.Id) {
            allianceBuffGroups.Remove(alianceBuffGroup);
            break;
          }
        }
      }

      List<BuffSpec> buffSpecs = GetBuffSpecsFromBuffGroups(allianceBuffGroups);
      // Runs backwards so RemoveAt does not shift entries that are still to be checked; only
      // ALLIANCE specs remain.
      for (int i = buffSpecs.Count - 1; i >= 0; i--) {
        if (buffSpecs[i].AppliesType != BuffAppliesTypes.ALLIANCE) {
          buffSpecs.RemoveAt(i);
        }
      }

      return buffSpecs;
    }

    /// <summary>
    /// Returns the model's own list rather than a copy; with no dynamic model yet, it returns an
    /// empty list.
    /// </summary>
    private List<BuffGroup> GetAllianceBuffGroups() {
      if (BuffDynamicModels == null) {
        return new List<BuffGroup>();
      }
      return BuffDynamicModels.AllianceGroups;
    }

    private List<BuffGroup> GetUserBuffGroups() {
      if (BuffDynamicModels == null) {
        return new List<BuffGroup>();
      }
      return BuffDynamicModels.UserGroups;
    }

    /// <summary>
    /// Keeps only USER specs from the user's groups, using the same backwards removal as the
    /// alliance path.
    /// </summary>
    private List<BuffSpec> GetUserBuffSpecs() {
      List<BuffSpec> buffSpecs = GetBuffSpecsFromBuffGroups(GetUserBuffGroups());

      for (int i = buffSpecs.Count - 1; i >= 0; i--) {
        if (buffSpecs[i].AppliesType != BuffAppliesTypes.USER) {
          buffSpecs.RemoveAt(i);
        }
      }

      return buffSpecs;
    }

    /// <summary>
    /// Flattens each group's specs in group order into a new list, so callers can remove from the
    /// result; a spec shared by two groups appears twice.
    /// </summary>
    private List<BuffSpec> GetBuffSpecsFromBuffGroups(List<BuffGroup> buffGroupList) {
      List<BuffSpec> buffSpecs = new List<BuffSpec>();

      foreach (BuffGroup group in buffGroupList) {
        foreach (BuffSpec spec in BuffStaticModels.GetBuffSpecsFromGroupId(group.Id)) {
          buffSpecs.Add(spec);
        }
      }

      return buffSpecs;
    }

    /// <summary>
    /// Copies the static spec list so callers can change the result without touching the config.
    /// </summary>
    public List<BuffSpec> GetBuffSpecsFromBuffGroupId(int buffGroupId)
    {
      List<BuffSpec> buffSpecs = new List<BuffSpec>();
      foreach (BuffSpec spec in BuffStaticModels.GetBuffSpecsFromGroupId(buffGroupId))
      {
        buffSpecs.Add(spec);
      }

      return buffSpecs;
    }

    /// <summary>
    /// Only the alliance part is capped, so the total can exceed BUFF_LIMIT. For example, alliance
    /// mods of 0.3 and 0.4 cap to 0.5, and a user mod of 0.2 makes the total 0.7.
    /// </summary>
    private double CalculateBuff(List<BuffSituations> situations, List<BuffSpec> allianceBuffSpecs, List<BuffSpec> userBuffSpecs, BuffValueTypes buffValueType) {
      double rawAllianceBuff = RawCalculateBuff(situations, allianceBuffSpecs, buffValueType, true);
      double rawUserBuff = RawCalculateBuff(situations, userBuffSpecs, buffValueType, false);
      return rawAllianceBuff + rawUserBuff;
    }
    
    /// <summary>
    /// When limited, the cap is applied to the running total after each spec in a matching
    /// situation, so order matters. Mods of +0.4, +0.3 and -0.2 give 0.4, then 0.5 (capped), then
    /// 0.3, whereas summing first and capping afterwards would give 0.5.
    /// </summary>
    private double RawCalculateBuff(List<BuffSituations> situations, List<BuffSpec> buffSpecs, BuffValueTypes buffValueType, bool limited) {
      double buff = 0;

      foreach (BuffSpec spec in buffSpecs) {
        if (spec.Situation == BuffSituations.ALL || situations.Contains(spec.Situation)) {
          if (spec.Value.Type == buffValueType) {
            buff += spec.Value.Mod;
          }

          if (limited) {
            buff = System.Math.Min(buff, BUFF_LIMIT);
          }
        }
      }

      return buff;
    }
    
    /// <summary>
    /// Keeps the specs of one applies type and converts each to a BuffInfo.
    /// </summary>
    private List<BuffInfo> ToBuffInfos(List<BuffSpec> buffSpecs, BuffAppliesTypes appliesType) {
      List<BuffInfo> infos = new List<BuffInfo>();

      foreach (BuffSpec spec in buffSpecs) {
        if (spec.AppliesType == appliesType) {
          infos.Add(BuffInfo.FromBuffSpec(spec));
        }
      }

      return infos;
    }

    /// <summary>
    /// Reads only the static config, so it works before any dynamic model has arrived.
    /// </summary>
    public List<BuffInfo> GetBuffSpecInfosFromGroupId(int groupId, BuffAppliesTypes appliesType) {
      List<BuffInfo> infos = new List<BuffInfo>();
      List<BuffSpec> specList = BuffStaticModels.GetBuffSpecsFromGroupId(groupId);
      
      foreach (BuffSpec spec in specList) {
        if (spec.AppliesType == appliesType) {
          infos.Add(BuffInfo.FromBuffSpec(spec));
        }
      }
      
      return infos;
    }

    /// <summary>
    /// buffId is used as a group id, and only USER specs are returned.
    /// </summary>
    public List<BuffInfo> GetBuffInfo(int buffId) {
      List<BuffSpec> specList = BuffStaticModels.GetBuffSpecsFromGroupId(buffId);
      List<BuffInfo> infos = new List<BuffInfo>();

      foreach (BuffSpec spec in specList) {
        if (spec.AppliesType == BuffAppliesTypes.USER) {
          infos.Add(BuffInfo.FromBuffSpec(spec));
        }
      }

      return infos;
    }
    
    /// <summary>
    /// Returns an empty list when there is no dynamic model, no commander map or no entry for this
    /// commander.
    /// </summary>
    public List<BuffSpec> GetCommanderBuffs(int id, BuffAppliesTypes appliesType) {
      List<BuffSpec> buffSpecs = new List<BuffSpec>();
      
      if (BuffDynamicModels != null && BuffDynamicModels.CommanderGroups != null && BuffDynamicModels.CommanderGroups.ContainsKey(id)) {
        foreach (BuffGroup group in BuffDynamicModels.CommanderGroups[id]) {
          foreach (BuffSpec spec in BuffStaticModels.GetBuffSpecsFromGroupId(group.Id)) {
            if (spec.AppliesType == appliesType) {
              buffSpecs.Add(spec);
            }
          }
        }
      }
      
      return buffSpecs;
    }
    
    /// <summary>
    /// Gathers every spec of the commander's groups first and then filters them by applies type in
    /// ToBuffInfos.
    /// </summary>
    public List<BuffInfo> GetCommanderBuffInfos(int id, BuffAppliesTypes appliesType) {
      List<BuffSpec> buffSpecs = new List<BuffSpec>();
      
      if (BuffDynamicModels != null && BuffDynamicModels.CommanderGroups != null && BuffDynamicModels.CommanderGroups.ContainsKey(id)) {
        foreach (BuffGroup group in BuffDynamicModels.CommanderGroups[id]) {
          foreach (BuffSpec spec in BuffStaticModels.GetBuffSpecsFromGroupId(group.Id)) {
            buffSpecs.Add(spec);
          }
        }
      }
      
      return ToBuffInfos(buffSpecs, appliesType);
    }

    /// <summary>
    /// The user side counts only the commander's USER specs and leaves out the player's general
    /// user specs; the alliance side is still capped.
    /// </summary>
    public double GetGatheringSpeedBuff(int commanderId, List<BuffSituations> situations) {
      List<BuffSpec> allianceBuffSpecs = GetAllianceBuffSpecs();
      List<BuffSpec> userBuffSpecs = GetCommanderBuffs(commanderId, BuffAppliesTypes.USER);

      return CalculateBuff(situations, allianceBuffSpecs, userBuffSpecs, BuffValueTypes.INCREASE_GATHERING_SPEED);
    }

    /// <summary>
    /// AddRange extends the new list built by GetUserBuffSpecs, so the model is not changed. The
    /// commander's specs join the uncapped user total.
    /// </summary>
    public double GetSpeedBuff(int commanderId, List<BuffSituations> situations) {
      List<BuffSpec> allianceBuffSpecs = GetAllianceBuffSpecs();
      List<BuffSpec> userBuffSpecs = GetUserBuffSpecs();
      userBuffSpecs.AddRange(GetCommanderBuffs(commanderId, BuffAppliesTypes.USER));

      return CalculateBuff(situations, allianceBuffSpecs, userBuffSpecs, BuffValueTypes.INCREASE_SPEED);
    }

    /// <summary>
    /// PvE gets only the orc situation. A RAID gets just the two general PvP situations, and
    /// resource tiles add one situation set per tile kind.
    /// </summary>
    public List<BuffSituations> GetBattleBuffSituations(BType battleType, ConquerableType conquerableTileType) {
        List<BuffSituations> foundBuffSituations = new List<BuffSituations>();
        if (battleType == BType.PVE) {
            foundBuffSituations.AddRange(new BuffSituations[] { BuffSituations.ORC_BATTLE });
            return foundBuffSituations;
        }

        foundBuffSituations.AddRange(new BuffSituations[] { BuffSituations.PVP_ATTACK, BuffSituations.PVP_ATTACK_OR_DEFENSE });

        if (battleType == BType.RAID) {
            return foundBuffSituations;
        }

        if (battleType == BType.RESOURCE_TILE) {
            if (conquerableTileType == ConquerableType.Resource) {
                foundBuffSituations.AddRange(new BuffSituations[] { BuffSituations.CRT_BATTLE });
                return foundBuffSituations;
            }

            if (conquerableTileType == ConquerableType.Shrine) {
                foundBuffSituations.AddRange(new BuffSituations[] { BuffSituations.SHRINE_ATTACK, BuffSituations.SHRINE_ATTACK_OR_DEFENSE });
                return foundBuffSituations;
            }
			
			if (conquerableTileType == ConquerableType.RealmTowerDefence) {
				foundBuffSituations.AddRange(new BuffSituations[] { BuffSituations.GATEHOUSE_ATTACK, BuffSituations.GATEHOUSE });
				return foundBuffSituations;
			}

			if (conquerableTileType == ConquerableType.RealmTower) {
				foundBuffSituations.AddRange(new BuffSituations[] { BuffSituations.KINGS_TOWER_ATTACK, BuffSituations.KINGS_TOWER });
				return foundBuffSituations;
			}
        }

        // Reached for a battle type other than PVE, RAID and RESOURCE_TILE, or for a resource tile
        // of another kind; the PvP situations gathered so far are discarded.
        return null;
    }
  }
}
