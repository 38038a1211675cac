using System;
using System.Collections.Generic;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// What one scout found: the target's districts by district id, whether the scout was
    /// spotted and the target's level. A scout request's report is kept in the volatile store
    /// under the request's Uid.
    /// </summary>
    public class ScoutReport : GSModel
    {
        public ScoutReport()
        {
            Districts = new Dictionary<string, ScoutedDistrict>();
        }

        internal override ModelAction Action
        {
            get { return ModelAction.VOLATILE; }
        }

        public string TargetId { get; internal set; }

        public Dictionary<string, ScoutedDistrict> Districts { get; private set; }

        public DateTime ScoutTimeServer { get; internal set; }

        public bool Spotted { get; internal set; }

        public int TargetLevel { get; internal set; }

        internal override void Reset()
        {
        }
    }
}
