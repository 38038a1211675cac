/*
 * A notify-only model holding the current PvE target list, which starts empty. UserId can be set,
 * but it is only readable inside the class.
 */
using System.Collections.Generic;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model.Pve
{
    public class Targets : GSModel
    {
        public Targets()
        {
            TargetList = new List<Target>();
        }

        internal override ModelAction Action => ModelAction.NOTIFY;

        internal string UserId { private get; set; }

        public List<Target> TargetList { get; internal set; }

        internal override void Reset()
        {}
    }
}
