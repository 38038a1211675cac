using System;
using System.Collections.Generic;
using Belvevik.Kotr.Buffs;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// The game's static configuration (races, districts, workers, scouting, military, map,
    /// market, crafting and buffs) as StaticModelParser reads it from "static_model". It is stored
    /// and announced, and GameService keeps the loaded one in ServerConfig.StaticModel.
    /// </summary>
    public class StaticModel : GSModel
    {
        public StaticModel()
        {
            RaceSpecs = new Dictionary<string, RaceSpec>();
            DistrictSpecs = new Dictionary<string, DistrictSpec>();
            ObjectiveSpecs = new Dictionary<string, ObjectiveSpec>();
            PveBreakdown = new List<ArmyBreakdown>();
        }

        internal override ModelAction Action
        {
            get { return ModelAction.STORE_AND_NOTIFY; }
        }

        /// <summary>
        /// Race specs by race id, e.g. "TRINITY".
        /// </summary>
        public Dictionary<string, RaceSpec> RaceSpecs { get; internal set; }

        /// <summary>
        /// District specs by district spec id.
        /// </summary>
        public Dictionary<string, DistrictSpec> DistrictSpecs { get; internal set; }

        public Dictionary<string, ObjectiveSpec> ObjectiveSpecs { get; internal set; }

        public WorkerSpec WorkerSpec { get; internal set; }

        public ScoutConfig ScoutConfig { get; internal set; }

        public Config Config { get; internal set; }

        public MilitaryConfig MilitaryConfig { get; internal set; }

        public MapDataConfig MapDataConfig { get; internal set; }

        public MarketConfig MarketConfig { get; internal set; }

        /// <summary>
        /// The army breakdowns of the PvE camps, in server order.
        /// </summary>
        public List<ArmyBreakdown> PveBreakdown { get; internal set; }

        public CraftingConfig CraftingConfig { get; internal set; }

        public BuffStaticModels BuffStaticModels { get; internal set; }

        /// <summary>
        /// The spec of the TRINITY race, the race every player's units and commanders come from.
        /// </summary>
        public RaceSpec GetTrinitySpec()
        {
            return RaceSpecs["TRINITY"];
        }

        internal override void Reset()
        {
        }
    }
}
