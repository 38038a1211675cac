/*
 * A notify-only model holding the list of public paths. The list starts empty, and Reset leaves it
 * untouched.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model
{
    public class PublicPathContainer : GSModel
    {
        public PublicPathContainer()
        {
            Paths = new List<PublicPath>();
        }

        public List<PublicPath> Paths { get; private set; }

        internal override ModelAction Action => ModelAction.NOTIFY;
        internal override void Reset()
        {}
    }
}
