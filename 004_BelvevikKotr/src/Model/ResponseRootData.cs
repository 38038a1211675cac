/*
 * Notify-only model carrying the server time and a static model hash from a response. Reset does
 * nothing.
 */
using System;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model
{
    public class ResponseRootData : GSModel
    {
        public ResponseRootData()
        {}

        internal override ModelAction Action => ModelAction.NOTIFY;

        internal DateTime ServerTime { get; set; }

        internal string ServerStaticModelHash { private get; set; }

        internal override void Reset()
        {
        }
    }
}
