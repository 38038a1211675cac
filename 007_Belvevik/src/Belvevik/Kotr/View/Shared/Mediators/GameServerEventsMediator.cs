/*
 * Reacts to two game-wide server events by switching scenes: an outdated client loads the update
 * scene and maintenance mode loads the maintenance scene, both without the flag that the other
 * loads in the game pass. Handlers are attached in RegisterEvents and detached in OnDestroy, so
 * the two lists must stay paired.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Api;
using Belvevik.Shared.Utility;
using UnityEngine.SceneManagement;

namespace Belvevik.Kotr.View.Shared.Mediators
{
    public class GameServerEventsMediator : BaseMediator
    {
        public GameServerEventsMediator()
        {

        }

	    public override void OnDestroy()
	    {
		    // The same two handlers added in RegisterEvents are removed here, so a destroyed
		    // mediator stops switching scenes.
		    base.OnDestroy();

		    // commander events
		    GameEvents.OnOutdatedClient -= HandleOutdatedClient;
		    GameEvents.OnMaintenanceModeEntered -= HandleOnMaintenanceModeEntered;
	    }

		public override void RegisterEvents()
		{
			base.RegisterEvents();
			GameEvents.OnOutdatedClient += HandleOutdatedClient;
			GameEvents.OnMaintenanceModeEntered += HandleOnMaintenanceModeEntered;
		}

		private void HandleOnMaintenanceModeEntered()
        {
			ClientSingleton.Instance.TransitionManager.LoadScene("maintenance", false);
        }

		public void RefreshMapInfo()
		{
			WorldMapService.RequestMapInfo();
		}

		private void HandleOutdatedClient()
	    {
		    ClientSingleton.Instance.TransitionManager.LoadScene("pleaseupdate", false);
	    }



    }
}
