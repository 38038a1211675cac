/*
 * Mediator that keeps the AntController it is built with; registering events adds nothing beyond
 * the base registration.
 */
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.View.Settlement.UI;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.Server;

namespace Belvevik.Kotr.View.Settlement.Mediators
{
    public class AntMediator : BaseMediator
    {
        private AntController _ui;
        
        public AntMediator(AntController ui)
        {
            _ui = ui;
        }

        public override void RegisterEvents()
        {
            base.RegisterEvents();
        }
    }
}
