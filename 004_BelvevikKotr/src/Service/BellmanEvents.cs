/*
 * Event kinds numbered from 0 in declaration order, so inserting a member shifts every later
 * value.
 */
using Belvevik.Lumberjack;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context;
using Belvevik.Server.Network;
using Belvevik.Kotr.Model.Platform;

namespace Belvevik.Kotr.Service
{  
    public enum BellmanEvents
    {
        KingdomSync = 0,
        AllianceSync,
        ConquerableSync,
        AllianceShrineLost,
        AllianceShrineGained,
        BattleCreated
    }
}
